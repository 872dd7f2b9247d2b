/*
 * Defines one settings rule for random lengths and end preps, stored as XML and shown as an
 * expandable card with collapsed and expanded controls. Property values go through Get and
 * SetNotify or SetNotifyValidate, so changes raise notifications. Identity rests only on ID:
 * Equals, GetHashCode and the operators compare IDs, not the other values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
using System.Xml.Serialization;
using System.Numerics;
using BradeLia.ViewModels;
using ObroLix.Annotation.UI;

namespace ObroLix.Annotation
{
    public class RandomsRule : IViewModel, IBIMProSettingsRuleExpandable, IBIMProSettingsRuleBase, ISelectable, ICloneable<IBIMProSettingsRuleBase>, IEditable, IEquatable<RandomsRule>
    {
        public bool HasExpandedCard => true;

        public string RuleName
        { get => Get<string>(); set => SetNotifyValidate(value); }

        public bool IsSelected
        { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// Each instance gets a new Guid; XmlSerializer overwrites it through the setter when a
        /// saved rule is loaded.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        [XmlIgnore]
        public bool IsBeingEdited
        { get => Get<bool>(); set => SetNotify(value); }

        public string CustomLength    
        { get => Get<string>(); set => SetNotifyValidate(value); }

        /// <summary>
        /// This property is getter-only, so XmlSerializer does not write it, and it always reads
        /// true.
        /// </summary>
        public bool AddRandomToLength => true;

        /// <summary>
        /// Falls back to None when never set; SelectedDirection likewise falls back to RightToLeft.
        /// </summary>
        public EndPrepsReadingOptions EndPrepsOption
        { get => Get<EndPrepsReadingOptions>("EndPrepsOption", null, EndPrepsReadingOptions.None); set => SetNotify(value); }

        public bool UseInterpretedEndPreps
        { get => Get<bool>(); set => SetNotify(value); }

        public string CustomEndPrep
        { get => Get<string>(); set => SetNotifyValidate(value); }

        public ArrowGrid.Direction SelectedDirection
        { get => Get<ArrowGrid.Direction>("SelectedDirection", null, ArrowGrid.Direction.RightToLeft); set => SetNotify(value); }

        /// <summary>
        /// Not written to XML, so it is unset after loading.
        /// </summary>
        [XmlIgnore]
        public Vector3 VectorDirection
        { get => Get<Vector3>(); set => SetNotify(value); }

        public RandomsRule() : base()
        { }

        /// <summary>
        /// Copies the editable values but not ID or IsBeingEdited, so the copy gets its own Guid
        /// and is not Equal to its source.
        /// </summary>
        public RandomsRule CloneRandomsRule()
        {
            return new RandomsRule()
            {
                RuleName = this.RuleName,
                IsSelected = this.IsSelected,
                EndPrepsOption = this.EndPrepsOption,
                UseInterpretedEndPreps = this.UseInterpretedEndPreps,
                CustomEndPrep = this.CustomEndPrep,
                CustomLength = this.CustomLength,
                SelectedDirection = this.SelectedDirection,
                VectorDirection = this.VectorDirection
            };
        }

        public UserControl GetCollapsedCard()
        {
            return new RandomsCollapsedControl();
        }

        public UserControl GetExpandedCard()
        {
            return new RandomsExpandedControl();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RandomsRule);
        }

        public bool Equals(RandomsRule other)
        {
            return other != null &&
                   ID.Equals(other.ID);
        }

        /// <summary>
        /// The hash uses only ID, which matches Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 1213502048 + ID.GetHashCode();
        }

        IBIMProSettingsRuleBase ICloneable<IBIMProSettingsRuleBase>.Clone()
        {
            return CloneRandomsRule();
        }

        /// <summary>
        /// EqualityComparer.Default returns true for two nulls and false when only one is null;
        /// otherwise it calls Equals(RandomsRule).
        /// </summary>
        public static bool operator ==(RandomsRule left, RandomsRule right)
        {
            return EqualityComparer<RandomsRule>.Default.Equals(left, right);
        }

        public static bool operator !=(RandomsRule left, RandomsRule right)
        {
            return !(left == right);
        }
    }
}
