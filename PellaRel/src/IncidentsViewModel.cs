using System;
using FormsToolkit;
using MvvmHelpers;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PellaRel
{
	/// <summary>
	/// The view model for the incidents list page.
	/// </summary>
	public class IncidentsViewModel : MyViewModel
	{
		/// <summary>
		/// The next time to refresh the incidents.
		/// </summary>
		DateTime NextRefresh;

		/// <summary>
		/// The current filter the incidents are shown for.
		/// </summary>
		string currentFilter;

		/// <summary>
		/// The current filter.
		/// </summary>
		public Filter CurrentFilter { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether no incidents were found.
		/// </summary>
		bool noIncidentsFound;
		public bool NoIncidentsFound
		{
			get { return noIncidentsFound; }
			set
			{
				if (SetProperty(ref noIncidentsFound, value))
				{
					IncidentsFound = !noIncidentsFound;
				}
			}
		}

		/// <summary>
		/// A value indicating whether any incidents where found.
		/// </summary>
		bool incidentsFound = true;
		public bool IncidentsFound
		{
			get { return incidentsFound; }
			set
			{
				if (SetProperty(ref incidentsFound, value))
				{
					NoIncidentsFound = !incidentsFound;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to ask for favorite.
		/// </summary>
		bool askForFavorite;
		public bool AskForFavorite
		{
			get { return askForFavorite; }
			set { SetProperty(ref askForFavorite, value); }
		}

		/// <summary>
		/// Backing property for the command to load the initial incidents.
		/// </summary>
		ICommand loadCommand;

		/// <summary>
		/// Backing property for the command to load more incidents to list.
		/// </summary>
		bool isLoadingMore;
		ICommand loadMoreCommand;

		/// <summary>
		/// The command to filter the  incidents.
		/// </summary>
		ICommand filterCommand;

		/// <summary>
		/// Public constructor.
		/// </summary>
		public IncidentsViewModel()
		{
			NextRefresh = DateTime.UtcNow;
		}

		/// <summary>
		/// The incidents.
		/// </summary>
		public ObservableRangeCollection<Incident> Incidents { get; } = new ObservableRangeCollection<Incident>();

		/// <summary>
		/// The incidents after being filtered.
		/// </summary>
		public ObservableRangeCollection<Incident> IncidentsFiltered { get; } = new ObservableRangeCollection<Incident>();

		/// <summary>
		/// The filtered incidents sorted by distance.
		/// </summary>
		public ObservableRangeCollection<Incident> IncidentsSorted { get; } = new ObservableRangeCollection<Incident>();

		/// <summary>
		/// Gets the command to load the incidents initially.
		/// </summary>
		public ICommand LoadCommand
		{
			get
			{
				return this.loadCommand ?? (this.loadCommand = new Command(async (f) => await LoadIncidentsAsync(false)));
			}
		}

		/// <summary>
		/// Loads the incidents.
		/// </summary>
		/// <returns>An asynchronous task.</returns>
		/// <param name="forceRefresh">If set to <c>true</c> force refresh.</param>
		public async Task LoadIncidentsAsync(bool forceRefresh = false)
		{
			//If the view model is already "working", exit the method.
			if (IsBusy)
			{
				return;
			}

			//If we are not forcing a refresh and the next refresh date is not yet due, exit the method.
			if (!forceRefresh && NextRefresh > DateTime.UtcNow && currentFilter == Settings.CurrentFilter)
			{
				IsBusy = false;
				return;
			}

			try
			{
				// Make the view model "busy". I.e. prevent another
				// LoadIncidentsAsync() invocation.
				IsBusy = true;

				NextRefresh = DateTime.UtcNow.AddMinutes(2);
				currentFilter = Settings.CurrentFilter;

				Incidents.ReplaceRange(await StoreManager.IncidentStore.GetItemsAsync(true));

				await FilterIncidentsAsync();

				if (IncidentsSorted.Count == 0)
				{
					NoIncidentsFound = true;
				}
				else
				{
					NoIncidentsFound = false;
				}

				if (ServeAds)
					await Task.Delay(5000);
			}
			catch (HttpRequestException e)
			{
				IsConnected = false;
				NextRefresh = DateTime.UtcNow;
				App.Logger.TrackException(e);
			}
			catch (Exception e)
			{
				App.Logger.TrackException(e);
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the list is loading more items.
		/// </summary>
		/// <value><c>true</c> if is loading more; otherwise, <c>false</c>.</value>
		public bool IsLoadingMore
		{
			get { return isLoadingMore; }
			set { SetProperty(ref isLoadingMore, value); }
		}

		/// <summary>
		/// Gets the command to add more incidents.
		/// </summary>
		public ICommand LoadMoreCommand
		{
			get
			{
				return this.loadMoreCommand ?? (this.loadMoreCommand = new Command(async () => await LoadMoreIncidentsAsync()));
			}
		}

		/// <summary>
		/// Loads more incidents.
		/// </summary>
		/// <returns>An asynchronous task.</returns>
		public async Task LoadMoreIncidentsAsync()
		{
			//If there are no more incidents to be loaded, exit the method.
			try
			{
				if (StoreManager.IncidentStore.MoreItemsAvailable)
				{
					IsLoadingMore = true;

					Incidents.AddRange(await StoreManager.IncidentStore.GetMoreItemsAsync());

					await FilterIncidentsAsync();
				}
			}
			catch (HttpRequestException e)
			{
				IsConnected = false;
				App.Logger.TrackException(e);
			}
			catch (Exception e)
			{
				App.Logger.TrackException(e);
			}
			finally
			{
				IsLoadingMore = false;
			}
		}

		/// <summary>
		/// Gets the command to filter the incidents.
		/// </summary>
		public ICommand FilterCommand
		{
			get
			{
				return this.filterCommand ?? (this.filterCommand = new Command(async () => await FilterIncidentsAsync()));
			}
		}

		async Task FilterIncidentsAsync()
		{
			CurrentFilter = await StoreManager.FilterStore.GetItemAsync(Settings.CurrentFilter);

			if (CurrentFilter != null)
			{
				if (!CurrentFilter.IsInitial && !CurrentFilter.IsFavorite && !CurrentFilter.AskedForFavorite)
				{
					AskForFavorite = true;
				}

				IncidentsFiltered.ReplaceRange(Incidents.FilterBy(CurrentFilter));
			}
			else
			{
				IncidentsFiltered.ReplaceRange(Incidents);
			}

			SortIncidents();
		}

		void SortIncidents()
		{
			IncidentsSorted.ReplaceRange(IncidentsFiltered.OrderBy(arg => MyHelper.CurrentPosition.DistanceTo(arg.Position, 'K')));
		}

		/// <summary>
		/// The user has seen the ask for favorite question.
		/// </summary>
		public async Task AskedForFavorite(bool store = false)
		{
			AskForFavorite = false;

			if (CurrentFilter != null)
			{
				CurrentFilter.AskedForFavorite = true;

				await StoreManager.FilterStore.UpdateAsync(CurrentFilter);

				if (store)
				{
					await App.FavoriteService.ToggleFavorite(CurrentFilter);
				}
			}
		}
	}
}
