/// <summary>
/// Values a run's stage can take; code that sees Fail skips or stops further steps.
/// </summary>
public enum ProgramStage
{
    Start = 0,
    Check = 1,
    CheckVersion = 2,
    CheckVersionSeccus = 3,
    CheckSeccus = 4,
    Update = 5,
    UpdateSeccus = 6,
    Success = 7,
    Fail = 8,
}
