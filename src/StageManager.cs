using System;
using System.Collections.Generic;

/// <summary>
/// Class that manages the stages of a program.
/// </summary>
public class StageManager
{
    private ProgramStage currentStage;

    /// <summary>
    /// Event that is triggered when the stage of the program changes.
    /// </summary>
    public event EventHandler<ProgramStage> StageChanged;

    /// <summary>
    /// Gets the current stage of the program.
    /// </summary>
    public ProgramStage CurrentStage
    {
        get { return currentStage; }
        private set
        {
            // Setting the same stage again raises no event, so repeated SetStage(Fail) calls
            // notify once.
            if (currentStage != value)
            {
                currentStage = value;
                // Handlers run synchronously on the thread that called SetStage.
                OnStageChanged();
            }
        }
    }

    /// <summary>
    /// Sets the stage of the StageManager to the specified new stage.
    /// </summary>
    /// <param name="newStage">The new stage to set.</param>
    public void SetStage(ProgramStage newStage)
    {
        CurrentStage = newStage;
    }

    // Method for setting the code for a stage
    public void SetActionForStage(ProgramStage stage, Action codeToExecute)
    {
        // Replaces any earlier action for the stage. A null action is stored and skipped on
        // execute.
        stageActions[stage] = codeToExecute;
    }

    // Method for executing the code for the current stage
    public void ExecuteActionForCurrentStage()
    {
        // Runs only when called. A stage change does not run actions by itself.
        if (stageActions.ContainsKey(CurrentStage))
        {
            stageActions[CurrentStage]?.Invoke();
        }
    }

    // Method for triggering the "StageChanged" event
    private void OnStageChanged()
    {
        StageChanged?.Invoke(this, CurrentStage);
    }

    // Dictionary for storing actions associated with each stage
    private Dictionary<ProgramStage, Action> stageActions = new Dictionary<ProgramStage, Action>();
}
