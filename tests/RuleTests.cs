// The rules, branches and error paths the jobs rest on, related cases grouped.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts with Play.Boot, which restores the game's static fields and, by default, clears
/// PlayerPrefs, so no score, shuffle count or preference carries over from an earlier case.
/// </summary>
public class RuleTests
{
    [Fact]
    public void TileFreedomLeftRightAboveAndMoveCounting()
    {
        // One type of four tiles: a row of three and a single, so the middle one is blocked.
        Play.Boot();
        // The arguments are x, y, height triples: tiles at x 6, 8 and 10 form the row, so the one
        // at 8 is the blocked one, and the tile at 20 stands alone.
        Play.OpenCustom("L_Row", 6, 10, 1, 8, 10, 1, 10, 10, 1, 20, 10, 1);
        Assert.Equal(1, Play.Tiles().Count(t => !t.Free));
        Assert.Equal("2", Play.Shown("Pairs"));

        // A stack of two: the lower tile is covered.
        Play.Boot();
        // The first triple has height 2, so it places the stack, making four tiles from three
        // positions; the covered lower tile is the one counted as not free.
        Play.OpenCustom("L_Stack", 6, 10, 2, 14, 10, 1, 20, 10, 1);
        Assert.Equal(1, Play.Tiles().Count(t => !t.Free));
        Assert.Equal("2", Play.Shown("Pairs"));

        // Four free tiles of one type count as three moves.
        Play.Boot();
        // Spaced six apart, no tile touches another, so every tile is free.
        Play.OpenCustom("L_Apart", 2, 10, 1, 8, 10, 1, 14, 10, 1, 20, 10, 1);
        Assert.Equal(0, Play.Tiles().Count(t => !t.Free));
        Assert.Equal("3", Play.Shown("Pairs"));
    }

    [Fact]
    public void PointsByChainBonusBandAndItsDecay()
    {
        Play.Boot();
        // Builds a 4 by 4 grid of single tiles six units apart; for example i = 5 gives x = 2 + 6
        // * 1 = 8 and y = 4 + 6 * 1 = 10.
        int[] grid = Enumerable.Range(0, 16).SelectMany(i => new[] { 2 + 6 * (i % 4), 4 + 6 * (i / 4), 1 }).ToArray();
        Play.OpenCustom("L_Grid", grid);
        // 100, then 100 plus 10 per tenth of the bonus left (0.3, 0.6, 0.9 less the decay of four
        // frames), then four times the base from 0.9 on.
        int[] expected = { 100, 220, 370, 550, 950 };
        foreach (int score in expected)
        {
            Assert.True(Play.MatchPair());
            Assert.Equal(score.ToString(), Play.Shown("Score"));
        }
        // Waiting ten seconds lets the chain lapse, so no Chain text is shown and the next pair
        // scores only the base: 950 + 100 = 1050.
        Play.Do("wait 10");
        Assert.Null(Play.Shown("Chain"));
        Assert.True(Play.MatchPair());
        Assert.Equal("1050", Play.Shown("Score"));
    }

    [Fact]
    public void NoMoveLeftAutoShufflesOrShowsOutOfShufflesAndAFailedShuffleEndsTheGame()
    {
        // A stack of three and a single of one type: after the first pair one tile is left free.
        int[] stack = { 6, 10, 3, 20, 10, 1 };
        Play.Boot();
        Play.OpenCustom("L_Stack3", stack);
        Assert.True(Play.MatchPair());
        // With auto shuffle on, the failed shuffle is printed, one shuffle is spent (50 to 49) and
        // the game ends on the no-moves title.
        Assert.Contains("Failed to get good shuffle!", Play.Do("wait 1"));
        Assert.Equal("49", Play.Shown("Shuffles"));
        Assert.Equal("No more moves", Play.Shown("FailTitle"));

        // Turning AutoShuffle off before start leaves the count at 50 and shows no fail title.
        Play.Boot(true, () => PlayerPrefs.SetInt("AutoShuffle", 0));
        Play.OpenCustom("L_Stack3", stack);
        Assert.True(Play.MatchPair());
        Assert.DoesNotContain("Failed to get good shuffle!", Play.Do("wait 1"));
        Assert.Equal("50", Play.Shown("Shuffles"));
        Assert.Null(Play.Shown("FailTitle"));

        // Zero shuffles with the last use stamped now means no refill interval has passed yet.
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 0);
            PlayerPrefs.SetFloat("lastShuffleUse", (float)Play.Now());
        });
        Play.OpenCustom("L_Stack3", stack);
        Assert.True(Play.MatchPair());
        Assert.Equal("Out of shuffles", Play.Shown("OutOfShufflesTitle"));
    }

    [Fact]
    public void ShufflesRefillOncePerIntervalWithCountdown()
    {
        // 1000 seconds ago is three whole 300-second intervals: 10 + 3 = 13.
        float lastUse = (float)(Play.Now() - 1000);
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 10);
            PlayerPrefs.SetFloat("lastShuffleUse", lastUse);
        });
        // Three whole intervals of 300 s have passed, and the clock moves on by all three; the
        // countdown is what is left of the fourth, to the second.
        Assert.Equal("13", Play.Shown("Shuffles"));
        // After waiting, the count must still be 13, showing the three intervals were credited
        // once, not again.
        Play.Do("wait 3");
        Assert.Equal("13", Play.Shown("Shuffles"));
        string[] timer = Play.Shown("ShuffleTimer").Split(':');
        // Uses the same rounded lastUse that was stored, so float rounding cancels: roughly 1200 -
        // 1000 = 200 seconds left, with two seconds of slack for elapsed time.
        double left = lastUse - Play.Now() + 4 * 300;
        Assert.InRange(int.Parse(timer[0]) * 60 + int.Parse(timer[1]), left - 2, left + 2);

        // 400 seconds covers one interval, lifting 49 to 50, at which point no countdown is shown.
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 49);
            PlayerPrefs.SetFloat("lastShuffleUse", (float)(Play.Now() - 400));
        });
        Play.Do("wait 2");
        Assert.Equal("50", Play.Shown("Shuffles"));
        Assert.Null(Play.Shown("ShuffleTimer"));
    }

    [Fact]
    public void RandomLevelReportsLevelsOverTheCapOrNotMultiplesOfFour()
    {
        Play.Boot();
        LevelProfile big = new LevelProfile { name = "Big" };
        // 44 tiles of height 4 give 176, which the log reports against 172.
        for (int i = 0; i < 44; i++)
        {
            big.PutTile(2 * (i % 15), 2 + 4 * (i / 15), 4);
        }
        LevelProfile odd = new LevelProfile { name = "Odd" };
        // Six tiles is not a multiple of four.
        for (int i = 0; i < 6; i++)
        {
            odd.PutTile(4 * i, 10, 1);
        }
        RandomLevelButton random = UnityEngine.Object.FindObjectOfType<RandomLevelButton>();
        random.levels = new[]
        {
            new TextAsset(big.ToString()) { name = "L_Big" },
            new TextAsset(odd.ToString()) { name = "L_Odd" },
            Resources.Load<TextAsset>("Levels/World 1/L_World 1_Level 1"),
        };
        // Renamed so the bundled level is listed under a world 21 name in the printed strings.
        random.levels[2].name = "L_World 21_Level 1";
        string log = Play.Do("press Random");
        Assert.Contains("Bad levels:\nL_Big > 172 (176)\nL_Odd not multiple of 4 (6)\n\n", log);
        Assert.Contains("<string name=\"L_World 21_Level 1\">First Steps</string>", log);
        // Restores the name set above so the loaded asset is not left renamed.
        random.levels[2].name = "L_World 1_Level 1";
    }

    [Fact]
    public void InterstitialAfterTheIntervalUnlessAdsAreBoughtAndNonPersonalisedOnConsent()
    {
        // The wait argument sets how long play runs before the Shuffle press; 1 second versus 121
        // seconds decides whether pressing Next prints the interstitial.
        string LoseAndNext(string wait)
        {
            Play.Open(2, 3);
            Play.Do(wait, "press Shuffle", "wait 1");
            return Play.Do("press Next");
        }
        Play.Boot();
        // Do with no commands returns what the boot itself printed.
        Assert.Contains("Non-Personalized ads: 0", Play.Do());
        Assert.DoesNotContain("Interstitial ad shown", LoseAndNext("wait 1"));
        Play.Boot();
        Assert.Contains("Interstitial ad shown", LoseAndNext("wait 121"));

        // Setting megvette before start suppresses both the consent log line and the interstitial.
        Play.Boot(true, () => PlayerPrefs.SetInt("megvette", 1));
        Assert.DoesNotContain("Non-Personalized ads", Play.Do());
        Assert.DoesNotContain("Interstitial ad shown", LoseAndNext("wait 121"));

        Play.Boot(true, () => PlayerPrefs.SetInt("gdpr_pads", 0));
        Assert.Contains("Non-Personalized ads: 1", Play.Do());
    }

    [Fact]
    public void CrossPromoFetchedIsOfferedAtGameOverAndOpened()
    {
        // The proxy answers newapp.txt with the five promo lines and every other URL, including
        // the image, with "png".
        using (LocalWeb web = new LocalWeb(url => url.EndsWith("/newapp.txt") ? "1\nv2\ncom.example.other\nOther Game\nhttp://img.example/promo.png\n" : "png"))
        {
            Play.Boot(true, () => PlayerPrefs.SetInt("megvette", 1));
            Play.Open(1, 1);
            // Matches pairs until no free pair remains, ending the level on the game-over screen.
            while (Play.MatchPair())
            {
            }
            Assert.Contains("Button CrossPromo\nText PromoTitle: Other Game", Play.Screen);
            Assert.DoesNotContain("Button BuyAdfree", Play.Screen);
            // The promo image was fetched through the proxy.
            Assert.Contains("http://img.example/promo.png", web.Requests);
            Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.other", Play.Do("press CrossPromo"));
        }
    }
}
