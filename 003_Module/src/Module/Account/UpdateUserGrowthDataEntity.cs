/*
 * Plain data holder: a long timestamp, a signature string and a list of entries.
 */
using System.Collections.Generic;

namespace Module.Account {
    class UpdateUserGrowthDataEntity {
        public long timestamp;
        public string signature;
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<UpdateUserGrowthDataTypeEntity> items = new List<UpdateUserGrowthDataTypeEntity>();
    }
}
