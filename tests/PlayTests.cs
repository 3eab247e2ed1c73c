using System.Linq;
using GameServices;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Looked up afresh on each use, since every Match.Load puts a new scene in place.
    /// </summary>
    static string Status => Match.Find<TMP_Text>("StatusText").text;

    [Fact]
    public void LobbyWaitsCountsDownStartsAndSeesTheOpponentGo()
    {
        // With an address the services don't know, the lobby gives up at once with the abandoned
        // message.
        Match.Load("?address=Nowhere&user_id=1&owner_id=1&joiner_id=2", "GameA");
        Match.Run(0.5f);
        Assert.Equal("Opponent abandoned the game", Status);

        Match.Load("?address=GameA&user_id=1&owner_id=1&joiner_id=2", "GameA");
        // With no opponent joining, the lobby's wait of about 120 seconds runs out, the same
        // message shows and the application is told to quit.
        Match.Run(120.1f);
        Assert.Equal("Opponent abandoned the game", Status);
        Assert.True(Application.quit);

        Match.Load("?address=GameA&user_id=1&owner_id=1&joiner_id=2", "GameA");
        Match.Run(0.5f);
        // The pattern allows any remaining time from 110 to 129 seconds.
        Assert.Matches(@"^Waiting for another player...\nRemaining time: 1[12]\d seconds$", Status);
        // Program.Join adds the opponent's player, which starts the countdown.
        GameObject opponent = Program.Join();
        Match.Run(0.1f);
        // The countdown drops one a second, from 10 to 1 after nine seconds, and the game starts a
        // second later with three pieces to each snake.
        Assert.Equal("Game starts in 10", Status);
        Match.Run(9);
        Assert.Equal("Game starts in 1", Status);
        Match.Run(1);
        Assert.Equal("Game Started", Status);
        Assert.All(Object.FindObjectsOfType<SnakeController>(), s => Assert.Equal(3, s.snakePieces.Count));
        Match.Run(1);
        Assert.Equal("", Status);
        // Destroying the opponent's player stands for the opponent leaving.
        Object.Destroy(opponent);
        Match.Run(0.1f);
        Assert.Equal("Opponent left the game", Status);
    }

    [Fact]
    public void FruitIsSpawnedAtWholePointsOfTheField()
    {
        SnakeController snake = Match.Start();
        var fruits = NetGameManager.instance.spawnedFruits;
        Assert.Equal(NetGameManager.instance.maxFruits, fruits.Count);
        Assert.All(fruits, f =>
        {
            Assert.InRange(f.transform.position.x, -80, 80);
            Assert.InRange(f.transform.position.y, -45, 45);
            // Only x is checked for a whole number; y is checked for its range alone.
            Assert.Equal(System.Math.Round(f.transform.position.x), f.transform.position.x);
        });
    }

    [Fact]
    public void ArrowKeysTurnTheSnakeButNeverBack()
    {
        SnakeController snake = Match.Start();
        Transform head = snake.snakePieces[0].transform;
        // The snake starts moving right, so Left would reverse it; the turn is ignored and no turn
        // sound plays.
        Input.Press(KeyCode.LeftArrow);
        Match.Run(0.5f);
        Assert.Equal(Vector2.right, snake.curDirection);
        Assert.Equal(0, Match.Played("turn"));
        Input.Press(KeyCode.UpArrow);
        Match.Run(0.7f);
        Assert.Equal(Vector2.up, snake.curDirection);
        Assert.Equal(1, Match.Played("turn"));
        Assert.True(head.position.y > 11);
        Assert.Equal(head.position.x, snake.snakePieces[1].transform.position.x);
        // Left is taken, being at right angles to up. Right one frame later would reverse the new
        // direction, so it is dropped and the snake ends moving left without hitting itself.
        Input.Press(KeyCode.LeftArrow);
        Match.Run(1 / 60f);
        Input.Press(KeyCode.RightArrow);
        Match.Run(0.5f);
        Assert.Equal(-Vector2.right, snake.curDirection);
        Assert.False(NetGameManager.instance.gameOver);
    }

    [Fact]
    public void HeadWrapsAtTheFieldsEdge()
    {
        SnakeController snake = Match.Start();
        // A 30 by 30 field has its edges at plus and minus 15, so a head moving right that ends up
        // between -15 and 0 has wrapped to the left side.
        snake.fieldSize = new Vector2(30, 30);
        Match.Run(1);
        Assert.InRange(snake.snakePieces[0].transform.position.x, -15, 0);
    }

    [Fact]
    public void HeldButtonTurnsAgainEveryQuarterSecond()
    {
        SnakeController snake = Match.Start();
        var up = Match.Find<EventTrigger>("ButtonUp");
        up.OnPointerDown(new PointerEventData());
        // Pressing plays the turn clip at once. Holding for 0.3 seconds doubles the count, one
        // repeat at the quarter second, and releasing stops the repeats.
        int once = Match.Played("turn");
        Assert.True(once > 0);
        Match.Run(0.3f);
        Assert.Equal(2 * once, Match.Played("turn"));
        up.OnPointerUp(new PointerEventData());
        Match.Run(1);
        Assert.Equal(2 * once, Match.Played("turn"));
        Assert.Equal(Vector2.up, snake.curDirection);
    }

    [Fact]
    public void EatingAFruitGrowsTheSnake()
    {
        SnakeController snake = Match.Start();
        NetGameManager manager = NetGameManager.instance;
        // The fruit is put two units ahead of the head and added to the manager's list by hand.
        GameObject fruit = Object.Instantiate(manager.fruitPrefab, snake.snakePieces[0].transform.position + new Vector3(2, 0), Quaternion.identity);
        manager.spawnedFruits.Add(fruit);
        Match.Run(1);
        Assert.False(fruit.activeSelf);
        Assert.DoesNotContain(fruit, manager.spawnedFruits);
        Assert.Equal(4, snake.snakePieces.Count);
        Assert.Equal(1, snake.Score);
        Assert.True(Match.Played("crunch") > 0);
    }

    [Theory]
    [InlineData("1", "Player 2 wins!", "JoinerKey2")]
    [InlineData("2", "Player 1 wins!", "OwnerKey1")]
    public void CrashIntoTheOpponentLosesAndSettlesTheBet(string user, string status, string winnerKey)
    {
        // The crashing user loses, so the other player's key is sent to the validator as the
        // winner.
        SnakeController snake = Match.Start(user);
        Match.Crash(snake);
        Assert.Equal(status, Status);
        Assert.Equal(1, Match.Played("death"));
        GameOverScreen screen = GameOverScreen.instance;
        Assert.Equal("You Lost", screen.winnerTxt.text);
        Assert.Contains("winnerPublicKey=" + winnerKey + "&", Services.finalized["GameA"]);
        // The bet's wager of 0.5 appears here as 50000000.
        Assert.Contains("wager=50000000&game_id=41", Services.finalized["GameA"]);
        Assert.False(screen.processingText.activeSelf);
        Assert.True(screen.leaveButton.activeSelf);
        // The application quits ten seconds after the game ends: not at 9.8 seconds, but at 10.
        Match.Run(9.8f);
        Assert.False(Application.quit);
        Match.Run(0.2f);
        Assert.True(Application.quit);
    }

    [Fact]
    public void FailedFinalizeIsNotShownAsProcessed()
    {
        SnakeController snake = Match.Start();
        // Nothing listens on port 1, so the finalize request fails. Console output is captured to
        // show that no success line is written.
        Constants.VALIDATOR_URL = "http://localhost:1/";
        System.IO.TextWriter stdout = System.Console.Out;
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        Match.Crash(snake);
        System.Console.SetOut(stdout);
        Assert.DoesNotContain("Processed game", log.ToString());
        Assert.False(GameOverScreen.instance.leaveButton.activeSelf);
    }

    [Fact]
    public void LeaveButtonTellsThePage()
    {
        Match.Crash(Match.Start());
        // onClick is invoked directly, and the message to the page is the last call made on
        // Application.
        GameOverScreen.instance.leaveButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("sendMessageToReact({\"type\": \"gameClose\", \"status\": 0})", Application.calls.Last());
    }

    [Fact]
    public void ResultWaitsUntilTheGameIsFinalized()
    {
        SnakeController snake = Match.Start();
        // With the store emptied, the completed check answers 0, so the waiter keeps its loading
        // view.
        Services.finalized.Clear();
        GameOverScreen.instance.Show(true);
        Match.Run(1);
        var waiter = Object.FindObjectOfType<WaitForGameEnd>();
        Assert.True(waiter.loading[0].activeSelf);
        Assert.False(waiter.gameEnd[0].activeSelf);
        string api = Constants.API_URL;
        // While the API is unreachable the result stays hidden. After the crash has finalized game
        // A, the next check shows it.
        Constants.API_URL = "http://localhost:1/";
        Match.Run(1.1f);
        Assert.False(waiter.gameEnd[0].activeSelf);
        Constants.API_URL = api;
        Match.Crash(snake);
        Match.Run(1.1f);
        Assert.False(waiter.loading[0].activeSelf);
        Assert.True(waiter.gameEnd[0].activeSelf);
    }

    [Fact]
    public void PiecesShowTheirDirectionsSpriteInTheirOwnersColours()
    {
        SnakeController snake = Match.Start();
        SnakeController opponent = Object.FindObjectsOfType<SnakeController>().Single(s => s != snake);
        SpriteRenderer head = snake.snakePieces[0].spriteRenderer;
        SpriteRenderer body = snake.snakePieces[1].spriteRenderer;
        Assert.Equal("head_right", head.sprite.name);
        Assert.Equal(Vector3.one * 1.2f, head.transform.localScale);
        // The local snake is green, with a head scaled by 1.2 and a darker body; the opponent's
        // body is dark red.
        Assert.Equal(Color.green, head.color);
        Assert.Equal("body_right", body.sprite.name);
        Assert.Equal(Vector3.one, body.transform.localScale);
        Assert.Equal(new Color(0, 0.6f, 0), body.color);
        Assert.Equal(new Color(0.6f, 0, 0), opponent.snakePieces[1].spriteRenderer.color);

        Input.Press(KeyCode.DownArrow);
        Match.RunUntil(() => snake.snakePieces[0].direction == -Vector2.up);
        Match.Run(0.1f);
        Assert.Equal("head_down", head.sprite.name);
        // Right after the turn the second piece holds direction (-1, -1) and keeps its right
        // sprite, and it shows body_down only 0.4 seconds later.
        Assert.Equal(new Vector2(-1, -1), snake.snakePieces[1].direction);
        Assert.Equal("body_right", body.sprite.name);
        Match.Run(0.4f);
        Assert.Equal("body_down", body.sprite.name);
    }
}
