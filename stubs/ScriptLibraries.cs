// Stand-in for the script libraries MiniJSON and SimpleJSON that sat beside the game's scripts: the
// game imports their namespaces and calls nothing in them, so only the namespaces are declared.
namespace MiniJSON { }
namespace SimpleJSON { }
