/*
 * Checks StageManager's two roles: raising StageChanged when the stage really changes, and running
 * the action registered for the current stage.
 */
using System.Collections.Generic;
using Xunit;

public class StageManagerTests
{
    [Fact]
    public void StageChanged_FiresOncePerChange_NotForTheSameStageAgain()
    {
        var stageManager = new StageManager();
        var seen = new List<ProgramStage>();
        stageManager.StageChanged += (sender, stage) => seen.Add(stage);

        stageManager.SetStage(ProgramStage.Check);
        stageManager.SetStage(ProgramStage.Fail);
        // Setting Fail a second time raises no event, so seen ends with two entries, not three.
        stageManager.SetStage(ProgramStage.Fail);

        Assert.Equal(new[] { ProgramStage.Check, ProgramStage.Fail }, seen);
    }

    [Fact]
    public void ExecuteActionForCurrentStage_RunsOnlyTheCurrentStagesAction()
    {
        var stageManager = new StageManager();
        var ran = new List<string>();
        stageManager.SetActionForStage(ProgramStage.Check, () => ran.Add("check"));
        stageManager.SetActionForStage(ProgramStage.Update, () => ran.Add("update"));
        stageManager.SetStage(ProgramStage.Update);

        // Only Update's action runs, though Check has one registered too, because SetStage moved
        // the current stage to Update.
        stageManager.ExecuteActionForCurrentStage();

        Assert.Equal(new[] { "update" }, ran);
    }
}
