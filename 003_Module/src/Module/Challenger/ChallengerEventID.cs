/*
 * Challenger flow event ids 0 to 5, plus a marker-shot event enum holding one id, 0.
 */
namespace Module.Challenger
{
    public enum ChallengerEventID
    {
        StartChallengerMode = 0,
        EndChallengerMode = 1,
        StartGame = 2,
        EndGame = 3,
        PlayReadyAnima = 4,
        ReadyAnimaEnd = 5,
    }

    public enum IrShootMarkerEvent {
        IrShootMarkerEventID_ShotTarget = 0,
    }
}
