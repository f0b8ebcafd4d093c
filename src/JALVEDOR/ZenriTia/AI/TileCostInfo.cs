namespace JALVEDOR.ZenriTia.AI
{
    /// <summary>
    /// Cost of one step to a straight neighbour and to a diagonal neighbour.
    /// </summary>
    public struct TileCostInfo
    {
        public float linearCost;
        public float diagonalCost;

        public TileCostInfo(float pLinearCost, float pDiagonalCost)
        {
            linearCost = pLinearCost;
            diagonalCost = pDiagonalCost;
        }
    }
}
