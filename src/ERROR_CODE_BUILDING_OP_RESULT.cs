/// <summary>
/// Result of a building operation answered by the game server (MSG_RESP_RESET_TRAP.Result).
/// </summary>
public enum ERROR_CODE_BUILDING_OP_RESULT
{
    ERROR_BUILDING_OP_RESULT_SUCCESS = 0,
    /// <summary>
    /// Not enough resources to pay.
    /// </summary>
    ERROR_CODE_BALANCE = 1,
}
