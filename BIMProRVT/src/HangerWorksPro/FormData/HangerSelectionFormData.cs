/*
 * Holds the hanger and support choices for a hanger rule form. Hangers is built from the form
 * data's hangers at construction, and AddHangerSetting appends to it. UpdateHangerSupports swaps
 * in the BradeLiaHangerSupports or ApplicationHangerSupports list, or an empty one, through a
 * setter that raises change notification.
 */
using HangerWorksPro.Settings;
using HangerWorksPro.ViewModels;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro.FormData
{
    public class HangerSelectionFormData : IViewModel
    {
        internal HangerRule_Settings Settings { get; }
        public List<HangerSupport_ViewModel> HangerSupports
        {
            // Reading before any assignment gives a new empty list rather than null.
            get => Get<List<HangerSupport_ViewModel>>(initializer: () => new List<HangerSupport_ViewModel>());
            set => SetNotify(value);
        }
        public ViewModelCollection<Hanger_ViewModel, Hanger_Settings> Hangers { get; set; }
        /// <summary>
        /// Null gives an empty list, true lists BradeLia supports, false lists application
        /// supports.
        /// </summary>
        internal void UpdateHangerSupports(bool? isBradeLiaContent)
        {
            HangerSupports = isBradeLiaContent.HasValue == false ? new List<HangerSupport_ViewModel>() : isBradeLiaContent.Value == true ?
                formData.BradeLiaHangerSupports.Select(x => new HangerSupport_ViewModel(x)).ToList() : formData.ApplicationHangerSupports.Select(x => new HangerSupport_ViewModel(x)).ToList();
        }
        private IHangerFormData formData { get; }
        public HangerSelectionFormData(IHangerFormData formData)
        {
            this.formData = formData;
            Hangers = new ViewModelCollection<Hanger_ViewModel, Hanger_Settings>(formData.Hangers, x => new Hanger_ViewModel(x));
        }
        internal void AddHangerSetting(Hanger_Settings hanger)
        {
            // Skips null and settings equal to ones already listed, so two calls with the same
            // settings add only one entry.
            if (hanger == null)
                return;
            if (Hangers.Any(x => x.Settings.Equals(hanger)))
                return;
            Hangers.Add(new Hanger_ViewModel(hanger));
        }
    }
}
