/// <summary>
/// Which side of the bet a snake plays: Master is player 1, the bet's owner; Client is the joiner.
/// </summary>
public enum PlayerType
{
    Master,
    Client
}
