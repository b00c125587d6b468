/*
 * Tracks per-category room counts and keeps a list of them aligned with the RoomCategory enum: one
 * entry per value, each with its category equal to its index and its name taken from the enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
    [System.Serializable]
    public sealed class RoomCategoryData
    {
        public RoomCategory category;
        public string name = string.Empty;

        public int minAmount;
        public int maxAmount;
        public int currentAmount;
        public int chosenAmount;

        public static void InitCategoryData(ref List<RoomCategoryData> _dataList)
        {            
            if (_dataList == null)
            {
                _dataList = new List<RoomCategoryData>();
                for (int i = 0; i < Enum.GetNames(typeof(RoomCategory)).Length; i++)
                {
                    _dataList.Add(new RoomCategoryData());
                    _dataList[_dataList.Count - 1].category = (RoomCategory)i;
                    _dataList[_dataList.Count - 1].name = _dataList[_dataList.Count - 1].category.ToString();
                }
            }
            else
            {
                var currentDataCount = _dataList.Count;
                var currentEnumCount = Enum.GetNames(typeof(RoomCategory)).Length;

                // Removes any entry whose category does not equal its index or whose index is past
                // the enum's length, whatever the list's length. After a removal, i and the count
                // step back so that the entry shifted into slot i is also checked.
                if (currentDataCount > 0)
                {
                    for (int i = 0; i < currentDataCount; i++)
                    {
                        if ((int)_dataList[i].category != i || i >= currentEnumCount)
                        {
                            _dataList.RemoveAt(i);
                            currentDataCount--;
                            i--;
                        }
                    }
                }
                // Appends categories from the current count upward; for example, with three enum
                // values and one entry, categories 1 and 2 are added with their enum names.
                if (currentDataCount < currentEnumCount)
                {
                    for (int i = currentDataCount; i < currentEnumCount; i++)
                    {
                        _dataList.Add(new RoomCategoryData());
                        _dataList[_dataList.Count - 1].category = (RoomCategory)i;
                        _dataList[_dataList.Count - 1].name = _dataList[_dataList.Count - 1].category.ToString();
                    }
                }
            }
        }
    }
}
