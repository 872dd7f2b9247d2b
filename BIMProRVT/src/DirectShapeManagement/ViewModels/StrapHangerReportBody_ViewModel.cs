/*
 * Adds strap sections to the shared report body and appends their rows after the base rows in
 * GetValues. Equality and hashing look only at the two strap lists, and the hash is built by a
 * local order-sensitive fold over each list.
 */
using DirectShapeManagement.Models.Settings.Straps;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using BradeLia.Net.Extensions.System_Classes;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class StrapHangerReportBody_ViewModel : HangerReportBody_ViewModel, IPropertiesParsable
    {
        private string HangerType = string.Empty;
        public List<Fabrication_StrapsSettings> Straps { get => Get<List<Fabrication_StrapsSettings>>(); set => SetNotify(value); }
        public List<BillOfMaterial_StrapSettings> BillOfMaterial_Straps { get => Get<List<BillOfMaterial_StrapSettings>>(); set => SetNotify(value); }

        public StrapHangerReportBody_ViewModel(string hangerType)
        {
            HangerType = hangerType;
        }

        public StrapHangerReportBody_ViewModel(StrapHangerReportBody_ViewModel viewModel) : base(viewModel)
        {
            HangerType = viewModel.HangerType;
        }

        public IEnumerable<ZalraVel.Excel.TabItem> GetValues()
        {
            return base.GetValues().Concat(Straps.GetListOfValues()).Concat(BillOfMaterial_Straps.GetListOfValues());
        }


        public override bool Equals(object obj)
        {
            if (!(obj is StrapHangerReportBody_ViewModel other))
                return false;

            // Only the two strap lists decide equality, not base state or HangerType. A null list
            // on this side gives false.
            return Straps?.SequenceEqual(other.Straps) == true && BillOfMaterial_Straps?.SequenceEqual(other.BillOfMaterial_Straps) == true;
        }

        public override int GetHashCode()
        {
            return GetListHashCode(Straps) ^ GetListHashCode(BillOfMaterial_Straps);
        }

        private int GetListHashCode(IEnumerable<object> objects)
        {
            // The hash starts at 5, and a null or empty list returns 5 unchanged. Each item
            // computes hashCode ^= hashCode*23 + itemHash. For one item with hash 1: 5 ^ 116 =
            // 113. A null item turns the sum to null and ?? 0 leaves the hash as it is. Because
            // each step uses the previous value, item order changes the result.
            int hashCode = 5;
            if (objects.IsNullOrEmpty())
                return hashCode;

            foreach (var item in objects)
            {
                hashCode ^= (hashCode * 23 + item?.GetHashCode()) ?? 0;
            }

            return hashCode;
        }
    }
}
