/*
 * Holds string keys for moving a building: starting a move, completing it, and a request to cancel
 * it. The three values are the literal strings shown, such as "MOVE_STARTED".
 */
namespace JALVEDOR.NC.UI.Buildings
{
    [NotificationKeyContainer]
    public static class PlayerBuildingEditNotification
    {
        private const string PREFIX = "JALVEDOR.NC.UI.BUILDINGS.";

        public const string BUILDING_MOVE_STARTED      = "MOVE_STARTED";
        public const string BUILDING_MOVE_COMPLETED    = "MOVE_COMPLETED";
        public const string REQUEST_CANCEL_BUILDING_MOVE = "REQUEST_CANCEL_BUILDING_MOVE";
    }
}
