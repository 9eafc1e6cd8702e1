/*
 * Lets the user pick a company from those stored locally, then checks that the company has
 * locations before moving to the confirmation step. The constructor loads the companies sorted by
 * name and preselects the one matching the saved company name. Confirming writes the choice into
 * the shared connection settings, syncs locations, and advances only when that check leaves
 * ErrorMessage null.
 */
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Models;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class CompanyViewModel : WarehouseBaseViewModel
    {
        public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;
        private List<Company> _companies;
        public List<Company> Companies
        {
            get => _companies;
            set
            {
                if (Equals(Companies, value)) return;
                _companies = value;
                RaisePropertyChanged();
            }
        }

		private Company _selectedCompany;
		public Company SelectedCompany
		{
			get => _selectedCompany;
			set
			{
				if (Equals(_selectedCompany, value)) return;
				_selectedCompany = value;
				// Each read of the command property builds a new command, so raising its change
				// makes bindings fetch one whose CanExecute re-checks that a company is selected.
				RaisePropertyChanged(nameof(ConfirmCompanyCommand));
				RaisePropertyChanged();
			}
		}

		private string _errorMessage;
		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
				_errorMessage = value;
				RaisePropertyChanged();
			}
		}

		public ICommand ConfirmCompanyCommand => new AsyncCommand(ShowConfirmationPage, t => SelectedCompany != null);
		public ICommand BackButtonCommand => new AsyncCommand(GoBack);

        public CompanyViewModel()
        {
            Companies = _realm.All<Company>().OrderBy(co=>co.Name).ToList();
            // The match ignores case, so a saved 'CRONUS' selects 'Cronus'; a null saved name
            // matches a company whose name is also null, and no match leaves nothing selected.
            SelectedCompany = Companies.FirstOrDefault(co => co.Name?.ToUpper() == ConnectionSettings.CompanyName?.ToUpper());
        }

		public async Task ShowConfirmationPage()
        {
			if (SelectedCompany == null) return;
			// The shared settings keep this name even when the check below fails.
			ConnectionSettings.CompanyName = SelectedCompany.Name;
			if (await CheckCompanySetup())
            {
				await this.GoToPage<ConfirmSettingsViewModel>();
			}
        }

		public async Task<bool> CheckCompanySetup()
		{
			ErrorMessage = null;
			UserDialogs.Instance.ShowLoading(WarehouseStrings.CheckingCompanySetup);
			try
			{				
				// An empty local location set after the sync counts as a failure, just as an
				// exception does.
				await _services.GetSyncHelperFor<Location>().Sync(true);
				if (!_realm.All<Location>().Any())
				{
					ErrorMessage = WarehouseStrings.ErrorOnLocationsLoaded;
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.Message;
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
			// ErrorMessage was cleared at the start, so null here means neither the empty check
			// nor the catch set it.
			return ErrorMessage == null;
		}

		public async Task GoBack()
		{
			await CoreMethods.PopPageModel(modal: false, animate: true);
		}
	}
}
