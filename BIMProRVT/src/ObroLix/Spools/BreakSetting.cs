/*
 * Three break rules for spool assembly share one test. IsRuleFollowed takes a sequence and counts
 * the items that match the rule's target: an id in IdsToBreakAt, any form type in a group, or one
 * exact form type. The rule counts as followed only while that count stays below MaxCount, and
 * input of the wrong sequence type or an empty sequence counts as not followed.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using SelectAllLike.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.Spools
{
    public class BreakByElementIdSetting : ISpoolAssemblyBreakSetting
    {
        public Search SelectAllLikeSearch { get; set; }
        public int MaxCount { get; set; }
        public bool KeepLastElement { get; set; }
        public bool KeepRemainingStraight { get; set; }
        internal HashSet<string> IdsToBreakAt = new HashSet<string>();
        public bool IsRuleFollowed(object obj)
        {
            // The is-check also accepts lists of types derived from ITraversable, because
            // IEnumerable<T> is covariant.
            if (!(obj is IEnumerable<ITraversable>) || ((IEnumerable<ITraversable>)obj).Count() == 0)
            {
                return false;
            }
            // With MaxCount 2, a run holding one listed id passes and a run holding two fails.
            // While IdsToBreakAt is still empty, any non-empty run passes as long as MaxCount is
            // above zero.
            int count = ((IEnumerable<ITraversable>)obj).Where((ITraversable x) => IdsToBreakAt.Contains(x.Id)).Count();
            return count < MaxCount;
        }
    }
    public class BreakByFormTypeGroupSetting : ISpoolAssemblyBreakSetting
    {
        public Elements.FormTypeGroup FormTypeGroup { get; set; }
        public int MaxCount { get; set; }
        public bool KeepLastElement { get; set; }
        public bool KeepRemainingStraight { get; set; }
        public bool IsRuleFollowed(object obj)
        {
            if (!(obj is IEnumerable<FormType>) || ((IEnumerable<FormType>)obj).Count() == 0)
            {
                return false;
            }
            // The group's member list is looked up again for each item, using the group stored in
            // FormTypeGroup.
            int count = ((IEnumerable<FormType>)obj).Where((FormType x) => Elements.FormTypes.FormTypesByGroup[FormTypeGroup].Contains(x)).Count();
            return count < MaxCount;
        }
    }
    public class BreakByFormTypeSetting : ISpoolAssemblyBreakSetting
    {
        internal FormType FormType { get; set; }
        public int MaxCount { get; set; }
        public bool KeepLastElement { get; set; }
        public bool KeepRemainingStraight { get; set; }
        public bool IsRuleFollowed(object obj)
        {
            if (!(obj is IEnumerable<FormType>) || ((IEnumerable<FormType>)obj).Count() == 0)
            {
                return false;
            }
            int x = ((IEnumerable<FormType>)obj).Where(p => p == FormType).ToList().Count;
            return x < MaxCount;
        }
    }
}
