using UnityEngine;
using Xunit;

public class JobTests : Game {
    [Fact]
    public void J4_PlayOpensTheStageWithItsCounters() {
        OpenStage("TRANING", 0, 0);
        string shown = Run("show");
        Assert.Contains("Main/GAME/Pit/Pit base/stroke:    0/16", shown);
        Assert.Contains("board: 1 1 1", shown);
    }
}
