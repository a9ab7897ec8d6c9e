using System.Collections.Generic;
using System;

namespace Spaces
{
    /// <summary>
    /// Ranking entity
    /// </summary>
    public class RankItem : UserItem
    {
        private Int32 _rank;
        private TagType _entityType;
        private DateTime _dateAdded;
        private DateTime _dateUpdated;

        /// <summary>
        /// Grade
        /// </summary>
        public Int32 Rank
        {
            get { return _rank; }
            set { _rank = value; }
        }

        /// <summary>
        /// Ranking object type
        /// </summary>
        public TagType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        /// <summary>
        /// Release time
        /// </summary>
        public DateTime DateAdded
        {
            get { return _dateAdded; }
            set { _dateAdded = value; }
        }

        /// <summary>
        /// Review update time
        /// </summary>
        public DateTime DateUpdated
        {
            get { return _dateUpdated; }
            set { _dateUpdated = value; }
        }
    }

    /// <summary>
    /// Statistics on the number of people scoring each grade
    /// </summary>
    public class RankDetail
    {
        /// <summary>
        /// Ranking Statistics
        /// </summary>
        private List<RankInfo> ranks;

        /// <summary>
        /// List of ranked objects
        /// </summary>
        private List<RankItem> _items;

        /// <summary>
        /// Blog owner account
        /// </summary>
        private String _owner;
        /// <summary>
        /// Rank entity object ID
        /// </summary>
        private Int32 _entityID;
        /// <summary>
        /// Title of Ranking Entity
        /// </summary>
        private String _title;
        /// <summary>
        /// Release time
        /// </summary>
        private DateTime _dateAdded;

        /// <summary>
        /// Constructor
        /// </summary>
        public RankDetail()
        {
            // Both lists are created here and have no setters, so Ranks and Items are never null.
            _items = new List<RankItem>();
            ranks = new List<RankInfo>();
        }

        /// <summary>
        /// Ranking Statistics
        /// </summary>
        public List<RankInfo> Ranks
        {
            get { return ranks; }
        }

        /// <summary>
        /// List of ranked objects
        /// </summary>
        public List<RankItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Blog owner account
        /// </summary>
        public String Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Rank entity object ID
        /// </summary>
        public Int32 EntityID
        {
            get { return _entityID; }
            set { _entityID = value; }
        }

        /// <summary>
        /// Title of Ranking Entity
        /// </summary>
        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Release time
        /// </summary>
        public DateTime DateAdded
        {
            get { return _dateAdded; }
            set { _dateAdded = value; }
        }

        /// <summary>
        /// Number of scoring members
        /// </summary>
        public Int32 RatingOfPeople
        {
            get
            {
                Int32 num = 0;
                // Sums the voter counts of every grade. An empty Ranks list gives 0.
                foreach (RankInfo info in ranks)
                {
                    num = num + info.NumOfPeople;
                }
                return num;
            }
        }

        /// <summary>
        /// The score value with the most people
        /// </summary>
        public Int32 BestMaxOfRank
        {
            get
            {
                Int32 max = 0;
                Int32 rank = 0;
                foreach (RankInfo info in ranks)
                {
                    // The strict comparison means that on a tie, the grade listed first wins. It
                    // returns 0 when Ranks is empty or every count is 0.
                    if (max < info.NumOfPeople)
                    {
                        max = info.NumOfPeople;
                        rank = info.Rank;
                    }
                }
                return rank;
            }
        }

        /// <summary>
        /// Total score
        /// </summary>
        public Int32 TotalPoint
        {
            get
            {
                Int32 num = 0;
                foreach (RankInfo info in ranks)
                {
                    // This is a weighted sum of grade times voters. For example, grade 5 with 2
                    // people plus grade 3 with 1 person gives 10 + 3 = 13.
                    num = num + (info.Rank * info.NumOfPeople);
                }
                return num;
            }
        }
    }

    /// <summary>
    /// Query entity
    /// </summary>
    public class RankQuery
    {
        /// <summary>
        /// Page index
        /// </summary>
        public Int32 PageIndex = 1;
        /// <summary>
        /// Number of records per page
        /// </summary>
        public Int32 PageSize = 20;

        /// <summary>
        /// Ranking object type
        /// </summary>
        public TagType EntityType = TagType.BlogTopic;

        /// <summary>
        /// Rank entity object ID
        /// </summary>
        public Int32 EntityID = 0;

        /// <summary>
        /// Total number of records
        /// </summary>
        public Int32 TotalRecords = 0;

        /// <summary>
        /// Account
        /// </summary>
        public String Account = "*";
    }
}
