/*
 * Fixed grid dimensions, cell deltas, the no-build border width, and selection animation values
 * shared by the building code.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BuildingConsts
    {
        public const int ROWS_COUNT = 84;
        public const int COLUMNS_COUNT = 84;
        public const float DELTA_ROW = 0.50f;
        public const float DELTA_COLUMN = 0.50f;
        public const int NO_BUILD_BORDER = 2;

        public const float YOFFSET_ON_SELECT = 0.5f;
        public const float SELECT_ANIM_DURATION = 0.15f;
        public const float SELECT_SCALE_MAX = 1.3f;
    }
}
