/*
 * Supplies the choice lists for the anchor rule editor, with one EnumViewModel list per anchor
 * enum built when each instance is created. It also carries the select-all-like form data that the
 * caller passes in, which AnchorPlacementViewModel hands to every rule view model.
 */
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using SelectAllLike.Model;
using System.Collections.Generic;

namespace HangerWorksPro.AnchorPlacement
{
    public class AnchorRule_FormData : IViewModel
    {
        public List<EnumViewModel> StructureTypes { get; } = EnumViewModel.GetValues<AnchorStructureType>();
        public List<EnumViewModel> ConnectionTypes { get; } = EnumViewModel.GetValues<AnchorConnectionType>();
        public List<EnumViewModel> AnchorTypes { get; } = EnumViewModel.GetValues<AnchorType>();
        public List<EnumViewModel> Shapes { get; } = EnumViewModel.GetValues<AnchorShape>();
        public ISelectAllLike_FormData SelectAllLikeFormData { get; set; }
        public AnchorRule_FormData(ISelectAllLike_FormData selectAllLikeFormData)
        {
            this.SelectAllLikeFormData = selectAllLikeFormData;
        }
    }
}
