namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// Pairs a module's SPD index with its physical order index.
    /// </summary>
    internal class DramOrderItem<TSpd, TOrder>
    {
        public readonly TSpd spdIndex;
        public readonly TOrder orderIndex;

        public DramOrderItem(TSpd spdIndex, TOrder orderIndex)
        {
            this.spdIndex = spdIndex;
            this.orderIndex = orderIndex;
        }
    }
}
