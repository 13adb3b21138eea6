using PellaRel;
using Xunit;

namespace PellaRel.Tests
{
	public class FilterTests
	{
		[Fact]
		public void DisplayNameTranslatesCategoriesAndNamesTheInitialFilter()
		{
			var initial = new Filter { SelectedStates = "All", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "All" };
			var roadworks = new Filter { SelectedStates = "SL", SelectedHighways = "All", SelectedRoads = "All", SelectedCategories = "CONSTRUCTION,ACCIDENT" };

			Assert.Equal("All incidents", initial.DisplayName);
			Assert.Equal("SL|Roadworks,Accident", roadworks.DisplayName);
		}
	}
}
