/*
 * Tests for the join and HUD helpers. SlowJoinWait.Advance returns a deadline together with hold,
 * give-up and log flags. There are checks on the server message texts and on the oldest version
 * accepted. StatusRowRoom measures how many icons fit in a row, and StatusRowHold is a small
 * stateful counter that keeps the row held for a few frames.
 */
using Mantle.Compatibility;
using Xunit;

namespace Mantle.Tests;

public class CompatibilityTests
{
    [Fact]
    public void SlowJoinHoldsABackloggedClientAndLogsOnceAfterTwentySeconds()
    {
        var early = SlowJoinWait.Advance(0f, 30f, 10f, 70000, false);
        // With 70000 bytes backlogged, both deadlines in this test equal the third argument plus
        // 60: 10 gives 70, and 25 gives 85.
        Assert.Equal((70f, true, false, false), (early.Deadline, early.Holding, early.GiveUp, early.LogSlow));
        var late = SlowJoinWait.Advance(0f, 70f, 25f, 70000, false);
        Assert.Equal((85f, true, false, true), (late.Deadline, late.Holding, late.GiveUp, late.LogSlow));
        // When the last argument is true, no second slow log is raised.
        Assert.False(SlowJoinWait.Advance(0f, 85f, 26f, 70000, true).LogSlow);
    }

    [Fact]
    public void SlowJoinGivesUpAtTheDeadlineOrTheCeiling()
    {
        // A backlog of exactly BacklogBytes does not move the deadline. Giving up happens when the
        // elapsed time equals the deadline, not one second before.
        Assert.False(SlowJoinWait.Advance(0f, 30f, 29f, SlowJoinWait.BacklogBytes, false).GiveUp);
        var atDeadline = SlowJoinWait.Advance(0f, 30f, 30f, SlowJoinWait.BacklogBytes, false);
        Assert.Equal((30f, false, true), (atDeadline.Deadline, atDeadline.Holding, atDeadline.GiveUp));
        // At 300 the wait gives up even though the deadline is 320 and the backlog is large.
        var atCeiling = SlowJoinWait.Advance(0f, 320f, 300f, 70000, true);
        Assert.Equal((false, true), (atCeiling.Holding, atCeiling.GiveUp));
    }

    [Fact]
    public void ServerMessagesCarryTheSecondsAndVersion()
    {
        // 19.6 seconds is shown rounded as "20" in all seven lines.
        var lines = SlowJoinWait.NoAnswerLines(19.6f);
        Assert.Equal(7, lines.Length);
        Assert.All(lines, line => Assert.Contains("20", line));
        Assert.StartsWith("This server runs Mantle 1.4.2. / Este servidor ejecuta Mantle 1.4.2.",
            SlowJoinWait.ServerRuns("Mantle", "1.4.2"));
    }

    [Fact]
    public void VersionFloorAcceptsTheSameMinor() => Assert.Equal("1.4.0", VersionFloor.OldestAccepted("1.4.2"));

    [Fact]
    public void StatusRowRoomFitsIconsBesideTheWindow()
    {
        // Moving the window argument from 80 to 190 cuts the room from 3 icons to 1. Changing the
        // last two values to 60 and 100 lets all 8 fit, and 8 is the most returned.
        Assert.Equal(3, StatusRowRoom.PerRow(8, 200f, 40f, 0f, 40f, 0f, 80f, 10f, 50f));
        Assert.Equal(1, StatusRowRoom.PerRow(8, 200f, 40f, 0f, 40f, 0f, 190f, 10f, 50f));
        Assert.Equal(8, StatusRowRoom.PerRow(8, 200f, 40f, 0f, 40f, 0f, 80f, 60f, 100f));
        // Edges that meet at 10 count as overlapping; a gap to 11 does not.
        Assert.True(StatusRowRoom.Overlaps(0f, 10f, 0f, 10f, 10f, 20f, 5f, 15f));
        Assert.False(StatusRowRoom.Overlaps(0f, 10f, 0f, 10f, 11f, 20f, 5f, 15f));
    }

    [Fact]
    public void StatusRowHoldLastsTwoFramesAfterClosing()
    {
        var hold = new StatusRowHold();
        // The hold stays true through frame 12 after the last open frame at 10, and ends at frame
        // 13. Reset clears a pending hold at once.
        Assert.True(hold.Holding(true, 10));
        Assert.True(hold.Holding(false, 12));
        Assert.False(hold.Holding(false, 13));
        hold.Holding(true, 20);
        hold.Reset();
        Assert.False(hold.Holding(false, 21));
    }
}
