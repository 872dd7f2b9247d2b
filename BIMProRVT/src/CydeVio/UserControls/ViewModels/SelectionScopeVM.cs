/*
 * Describes one selection scope choice: a scope kind, a view id that is -1 unless the scope is a
 * specific view, a display label and an icon glyph looked up by scope.
 */
using System.Collections.Generic;

namespace CydeVio.UserControls.ViewModels
{
    public class SelectionScopeVM : BradeLia.ViewModels.IViewModel
    {
        public SelectionScope Scope { get; }
        public string Description { get; }
        /// <summary>
        /// Creates the View scope for one view id.
        /// </summary>
        public SelectionScopeVM(int viewId, string description) : this(SelectionScope.View, viewId, description) { }
        /// <summary>
        /// With no arguments, this gives the Project scope labelled "Model" with view id -1.
        /// </summary>
        public SelectionScopeVM(SelectionScope scope = SelectionScope.Project, string description = "Model") : this (scope, -1, description) { }
        public int ViewId { get; } = -1;
        public SelectionScopeVM(SelectionScope scope, int viewId, string description)
        {
            this.Scope = scope;
            this.ViewId = viewId;
            this.Description = description;
        }

        public string Glyph
        {
            // Dictionary lookup: None yields null, and a scope missing from the map throws
            // KeyNotFoundException.
            get { return ScopeGlyphMap[Scope]; }
        }

        /// <summary>
        /// Two choices are equal when their scope and view id match. Description is ignored, so the
        /// same view with different labels compares equal. GetHashCode uses the same two fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SelectionScopeVM vm &&
                   Scope == vm.Scope &&
                   ViewId == vm.ViewId;
        }

        public override int GetHashCode()
        {
            int hashCode = 1218084072;
            hashCode = hashCode * -1521134295 + Scope.GetHashCode();
            hashCode = hashCode * -1521134295 + ViewId.GetHashCode();
            return hashCode;
        }

        public static Dictionary<SelectionScope, string> ScopeGlyphMap { get; } = new Dictionary<SelectionScope, string>()
        {
            {SelectionScope.None,       null},
            {SelectionScope.Project,    "\xF158"},
            {SelectionScope.View,       "\xEB41"},
            {SelectionScope.Selection,  "\xEADF"},
        };
    }
}
