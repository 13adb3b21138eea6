/*
 * Adds a fixed set of ten categories to the store's items after the base Init has run. Init runs
 * only once until ResetAsync clears its flag. The first run builds the Category objects, and each
 * later run reuses those same objects, checks them all again and appends them to items again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PellaRel
{
    public class CategoryStore : MyStore<Category>
    {
        /// <summary>
        /// The order of this array sets the order in which the fixed categories are appended.
        /// </summary>
        string[] fixedCategories = {
            "ACCIDENT",
            "CLOSURE",
            "CONGESTION",
            "CONSTRUCTION",
            "HAZARD",
            "OBSTRUCTION",
            "OTHER",
            "PLANNED",
            "RESTRICTION",
            "WEATHER"
        };

        List<Category> fixedList;

        public override async Task Init()
        {
            if (initialized)
                return;
            initialized = true;

            await base.Init();

            if (fixedList == null)
            {
                fixedList = new List<Category>();
                foreach (var category in fixedCategories)
                {
                    fixedList.Add(new Category { Name = category });
                }
            }
            else
            {
                foreach (var category in fixedList)
                {
                    category.IsChecked = true;
                }
            }
            items.AddRange(fixedList);
        }

        bool initialized;

        public override async Task ResetAsync()
        {
            initialized = false;
            await base.ResetAsync();
        }
    }
}
