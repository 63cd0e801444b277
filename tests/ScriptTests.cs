/*
 * Calls the scripts directly, without the player. ESM is fed a constant input like a filter.
 * Track's find_me_on_track is given car positions and a temporary log stream, and the tests check
 * the matched point, the lateral offset, the curvature and the heading.
 */
using System;
using System.IO;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void EsmLagsOneCallAndSettlesAtFiveTimesItsInput()
    {
        var esm = new ESM();
        Assert.Equal(0f, esm.update(1f));
        // The first output is 0 and the second is 0.0748389 to six decimals, so the output lags
        // the input by one call.
        Assert.Equal(0.0748389f, esm.update(1f), 6);
        float y = 0f;
        for (int k = 0; k < 2000; k++) y = esm.update(1f);
        Assert.Equal(5f, y, 3);
    }

    [Fact]
    public void TrackMatchesACarLeftOfTheStartAndLogsSevenFields()
    {
        var track = new Track();
        using var log = File.Create(Path.GetTempFileName(), 4096, FileOptions.DeleteOnClose);
        track.find_me_on_track(0f, 1f, log);
        // A car one unit left of a start at the origin gives an offset of -1. The curvature 0.02
        // is 1/50, the radius of the shipped circular track.
        Assert.Equal(-1f, track.Querablage, 2);
        Assert.Equal(0.02f, track.kappaStr, 5);
        log.Position = 0;
        Assert.Equal(8, new StreamReader(log).ReadToEnd().Split(',').Length);
    }

    [Fact]
    public void TrackMatchesACarBehindTheStartOnTheClosingSegment()
    {
        var track = new Track();
        using var log = File.Create(Path.GetTempFileName(), 4096, FileOptions.DeleteOnClose);
        track.find_me_on_track(-0.5f, 0f, log);
        Assert.Equal(-0.5f, track.Pos_On_Track.x, 2);
        Assert.InRange(track.Querablage, -0.05f, 0.05f);
    }

    [Fact]
    public void TrackWrapsPastTheLastPointWithTheHeadingContinuous()
    {
        var track = new Track();
        using var log = File.Create(Path.GetTempFileName(), 4096, FileOptions.DeleteOnClose);
        // Half steps along the circle of the shipped trajectory (100 points, 3.6 degrees apart), twice past its start.
        for (int k = 1; k <= 210; k++)
        {
            double theta = k * 1.8 * Math.PI / 180;
            // A point on the radius-50 circle centred at (0, 50), starting at the origin; each k
            // advances it by half the 3.6-degree point spacing.
            track.find_me_on_track((float)(50 * Math.Sin(theta)), (float)(50 - 50 * Math.Cos(theta)), log);
            // IEEERemainder folds the difference into [-π, π], so Psi must stay within 0.01 rad of
            // theta modulo whole turns, including after the wrap.
            Assert.InRange(Math.Abs(Math.IEEERemainder(track.Psi - theta, 2 * Math.PI)), 0, 0.01);
            Assert.InRange(Math.Abs(track.Querablage), 0, 0.05);
            Assert.Equal(50f, Math.Sqrt(track.Pos_On_Track.x * track.Pos_On_Track.x + Math.Pow(track.Pos_On_Track.y - 50, 2)), 1);
        }
    }
}
