/*
 * Holds a rank together with the number of people it was counted among, as a value type.
 */
namespace Spaces
{
    public struct RankInfo
    {
        /// <summary>
        /// 总排名
        /// </summary>
        public int Rank;
        /// <summary>
        /// 总人数
        /// </summary>
        public int NumOfPeople;

        /// <summary>
        /// Copies both arguments as given, with no check between rank and head count.
        /// </summary>
        public RankInfo(int rank, int numOfPeople)
        {
            this.Rank = rank;
            this.NumOfPeople = numOfPeople;
        }
    }
}
