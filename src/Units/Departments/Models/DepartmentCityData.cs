/*
 * Holds the bindable region and city selection state for a department, and each property raises
 * change notifications through SetProperty. Assigning SelectedRegion starts CheckChangeRegion,
 * which asks for confirmation before a switch and raises OnRegionChanged only if the change goes
 * ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Regions.Entities;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Departments.Models
{
    public class DepartmentCityData: MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Not raised when the user declines the switch or picks the region already selected.
        /// </summary>
        public event EventHandler<RegionEntity> OnRegionChanged;
        
        private List<RegionEntity> _regions;
        private RegionEntity _selectedRegion;
        
        private CityCollection _cities;
        /// <summary>
        /// Starts as an empty collection that uses CityComparer.Instance, so it is non-null until a
        /// caller assigns null.
        /// </summary>
        private CityCollection _selectedCities = new CityCollection(CityComparer.Instance);
        private CityPOCO _selectedCity;
        
        private bool _canAddCity;
        private bool _canAddCities;
        private bool _canAddWithoutCities;
        private bool _canSelectRegion;
        private bool _canSelectCities;

        public List<CityEntity> InitedCities { get; private set; }
        /// <summary>
        /// Keeps the first non-null list it is given and ignores later calls.
        /// </summary>
        public void SetInitedCities(List<CityEntity> initedCities)
        {
            if (InitedCities != null)
            {
                return;
            }
                
            InitedCities = initedCities;
        }
        /// <summary>
        /// Sets the region and notifies bindings but skips CheckChangeRegion, so no prompt appears
        /// and no event fires.
        /// </summary>
        public void SetSelectedRegion(RegionEntity selectedCompany)
        {
            _selectedRegion = selectedCompany;
            RaisePropertyChanged(nameof(SelectedRegion));
        }

        public List<RegionEntity> Regions
        {
            get => _regions;
            set => SetProperty(ref _regions, value);
        }

        public RegionEntity SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                // Read before SetProperty overwrites the field; it is null when nothing was
                // selected or the old region is not in Regions, and then the prompt is skipped.
                var prevRegion = Regions?.FirstOrDefault(x => x.Id == SelectedRegion?.Id);
                SetProperty(ref _selectedRegion, value);
                CheckChangeRegion(value, prevRegion);
            }
        }

        /// <summary>
        /// Because this is async void, the setter returns while the prompt is still open and
        /// SelectedRegion already holds the new value.
        /// </summary>
        private async void CheckChangeRegion(RegionEntity region, RegionEntity prevRegion)
        {
            if (prevRegion != null)
            {
                if (region != prevRegion)
                {
                    var result = await Mvx.Resolve<IUserInteractionService>().ConfirmAsync(Translator.GetText("ChangeRegionAlertText"));

                    if (!result)
                    {
                        // Setting the field first makes the setter that runs again find prevRegion
                        // as its old value, so SetProperty sees no change and the else branch only
                        // raises PropertyChanged, without a second prompt.
                        _selectedRegion = prevRegion;
                        SelectedRegion = prevRegion;
                        return;
                    }
                }
                else
                {
                    RaisePropertyChanged(nameof(SelectedRegion));
                    return;
                }
            }

            OnRegionChanged?.Invoke(this, region);
        }

        public CityCollection Cities
        {
            get => _cities;
            set => SetProperty(ref _cities, value);
        }

        public CityCollection SelectedCities
        {
            get => _selectedCities;
            set => SetProperty(ref _selectedCities, value);
        }

        public CityPOCO SelectedCity
        {
            get => _selectedCity;
            set => SetProperty(ref _selectedCity, value);
        }

        public bool CanAddCity
        {
            get => _canAddCity;
            set => SetProperty(ref _canAddCity, value);
        }
        public bool CanAddCities
        {
            get => _canAddCities;
            set => SetProperty(ref _canAddCities, value);
        }
        public bool CanAddWithoutCities
        {
            get => _canAddWithoutCities;
            set => SetProperty(ref _canAddWithoutCities, value);
        }
        
        public bool CanSelectRegion
        {
            get => _canSelectRegion;
            set => SetProperty(ref _canSelectRegion, value);
        }
        public bool CanSelectCities
        {
            get => _canSelectCities;
            set => SetProperty(ref _canSelectCities, value);
        }

    }
}
