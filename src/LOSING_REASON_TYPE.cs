/// <summary>
/// MSG_REQUEST_DEFENDERBATTLELOSING.Type; 0 soldier, 1 hero and 2 building are sent as numbers.
/// </summary>
public enum LOSING_REASON_TYPE
{
    LOSING_REASON_TYPE_TRAP = 3,
}
