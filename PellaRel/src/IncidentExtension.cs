/*
 * Narrows a list of incidents to those a Filter allows, by state, highway, road and category.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmHelpers;

namespace PellaRel
{
    public static class IncidentExtension
    {
        /// <summary>
        /// Each step that is not set to "all" keeps only the incidents whose string value matches a
        /// name in that list. When all four flags are set, the same list instance passed in is
        /// returned.
        /// </summary>
        public static IEnumerable<Incident> FilterBy(this IList<Incident> incidents, Filter filter)
        {
            IList<Incident> list = incidents;

            if (!filter.AllStates) {
                list = list.Where(arg => filter.States.Select(arg2 => arg2.Name).Contains(arg.StateString)).ToList();
            }

            // Highways and roads both match StreetString, so when both are restricted an
            // incident's street must appear in either list.
            if (!filter.AllHighways || !filter.AllRoads) {
                list = list.Where(arg => (!filter.AllHighways && filter.Highways.Select(arg2 => arg2.Name).Contains(arg.StreetString))
                    || (!filter.AllRoads && filter.Roads.Select(arg2 => arg2.Name).Contains(arg.StreetString))).ToList();
            }

            if (!filter.AllCategories) {
                list = list.Where(arg => filter.Categories.Select(arg2 => arg2.Name).Contains(arg.CategoryString)).ToList();
            }

            return list;
        }
    }
}
