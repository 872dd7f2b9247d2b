using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.MepSystems;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Logging;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS.Extensions;
using System.Reflection.Emit;
using ObroLix.HELPERS.Creation;
using System.IO;
using Autodesk.Revit.UI;

namespace MelleVik.Common
{
    /// <summary>
    /// This class is a helper class to set and get the paramaters of specific values.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Standard gravity in ft/s^2, used as a divisor when converting a stored weight parameter
        /// value.
        /// </summary>
        const double gravAccel = 32.174;  // ft/s^2

        /// <summary>
        /// Divisor applied to a stored bending-moment parameter value; see AsBendingMoment.
        /// </summary>
        const double bendingConversionFactor = 1.2161567547509795;
        const double lbsPerKg = 2.2046226;

        /// <summary>
        /// Copy the parameter values from one element to another.
        /// This is useful for keeping new elements similar to old elements when new elements used to replace old elements.
        /// </summary>
        /// <param name="source">The source element to get all parameter values from.</param>
        /// <param name="target">Second element</param>
        public static void CloneParameterValues(Element source, Element target)
        {
            // Only writable target parameters are set. Each one copies from the first matching
            // source parameter, and parameters with no match keep their current value.
            foreach (Parameter targetParam in target.Parameters)
            {
                if (!targetParam.IsReadOnly)
                {
                    foreach (Parameter sourceParam in source.Parameters)
                    {
                        //Determne if both parameters are shared or both non-shared.
                        //This avoids issues where the user has a shared parameter with the same name as a built-in parameter.
                        if ((targetParam.IsShared && sourceParam.IsShared && targetParam.GUID == sourceParam.GUID)
                            || (!targetParam.IsShared && !sourceParam.IsShared
                                && (targetParam.Id.GetValue_Integer().Equals(sourceParam.Id.GetValue_Integer()))))
                        {
                            // Typed by the target's storage type. A source with the same identity
                            // is expected to share that type, so the As* getter matches.
                            switch (targetParam.StorageType)
                            {
                                case StorageType.Double:
                                    targetParam.Set(sourceParam.AsDouble());
                                    break;
                                case StorageType.String:
                                    targetParam.Set(sourceParam.AsString());
                                    break;
                                case StorageType.Integer:
                                    targetParam.Set(sourceParam.AsInteger());
                                    break;
                                case StorageType.ElementId:
                                    targetParam.Set(sourceParam.AsElementId());
                                    break;
                                default:
                                    break;
                            }
                            // Stop at the first match so each target parameter is set only once.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method will take the value and set it to the parameter.
        /// </summary>
        /// <param name="document">document of which the element belongs to.</param>
        /// <param name="parameterName">This is the name of the parameter to create  eg. "cuts"</param>
        /// <param name="sharedParameterGroupName">this is the name of the shared
        ///                         parameter group to which this parameter will be associated.  At the work flow
        ///                         there should be predefined parameter and it doesn't have to be passed in.
        /// eg. for Service Line Integration at this moment it is pipe.ssu.calc</param>
        /// <param name="parameterType">The Revit parameter type</param>
        /// <param name="parameterGuid">The guid for these parameters.</param>
        /// <param name="parameterDescription">The description of the parameter</param>
        /// <param name="userModifiable">Can the user modify the parameter</param>
        /// <param name="visible">Is the parameter visable</param>
        /// <param name="categorySet"> The revit categories that this element may belong</param>
        /// <returns>
        /// This method will return true if it is able to create the parameter else
        /// it will return false.
        /// </returns>
        public static bool CreateParameter(Document document, string parameterName,
                                            string sharedParameterGroupName, ForgeTypeId parameterType, Guid parameterGuid, string parameterDescription, bool userModifiable, bool visible, CategorySet categorySet)
        {
            // Matches by name only, so an existing parameter with this name causes a false return
            // even if its GUID or type differ.
            if (ProjectParameterExists(document, parameterName))
                return false; //Nothing to do.

            // The application's shared parameter file is swapped out for a temporary file so the
            // definition can be created without touching the user's file; it is restored below.
            string originalSharedParameterFileName = document.Application.SharedParametersFilename;
            string tempSharedParameterFileName = Path.GetTempFileName() + ".txt";
            // Creates an empty file so that OpenSharedParameterFile has a file to open.
            using (FileStream file = File.Create(tempSharedParameterFileName)) { }
            document.Application.SharedParametersFilename = tempSharedParameterFileName;
            // The group is made in the fresh temporary file, so no existing group with this name
            // can collide with it.
            DefinitionGroup group = document.Application.OpenSharedParameterFile().Groups.Create(sharedParameterGroupName);
            ExternalDefinitionCreationOptions externalDefOpt =
                 new ExternalDefinitionCreationOptions(parameterName, parameterType);
            // A fixed GUID means every project that gets this parameter holds the same shared
            // definition.
            externalDefOpt.GUID = parameterGuid;
            externalDefOpt.Description = parameterDescription;
            externalDefOpt.UserModifiable = userModifiable;
            externalDefOpt.Visible = visible;
            ExternalDefinition externalDef = group.Definitions.Create(externalDefOpt) as ExternalDefinition;
            // Restored before binding. If any earlier step throws, the temporary file stays set
            // and is not deleted.
            document.Application.SharedParametersFilename = originalSharedParameterFileName;
            File.Delete(tempSharedParameterFileName);
            // Instance binding, so the value is per element across all categories in categorySet.
            // The document must be in an open transaction for Insert to succeed.
            Binding binding = document.Application.Create.NewInstanceBinding(categorySet);
            document.ParameterBindings.Insert(externalDef as Definition, binding);
            return true;
        }

        /// <summary>
        /// Used to check whether we have a parameter in the project or not
        /// </summary>
        public static bool ProjectParameterExists(Document document, string parameterName)
        {
            // Only InternalDefinition keys are checked; a key of any other type is never matched.
            var iterator = document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                if (iterator.Key is InternalDefinition)
                {
                    if ((iterator.Key as InternalDefinition).Name == parameterName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if 'parameterName' exists on provided 'element'
        /// </summary>
        public static bool ParameterExists(Element element, string parameterName)
        {
            // Looks only for non-project parameters, so a name that exists only as a project
            // parameter returns false.
            return LookupParameter(element, parameterName, false) != null;
        }

        /// <summary>
        /// Finds the first parameter that goes with the 'parameterName' supplied that is a project parameter
        /// </summary>
        /// <param name="document">Document where project parameter will be searched</param>
        /// <returns>If parameter is found then returns the parameter, 'null' if not found</returns>
        public static Parameter LookupProjectParameter(Document document, string parameterName)
        {
            // Returns the parameter from the first element in any bound category that has it;
            // which element that is depends on collector order.
            if (document == null || String.IsNullOrEmpty(parameterName))
                return null;

            var iterator = document.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                var binding = iterator.Current as ElementBinding;
                var definition = iterator.Key;

                if (binding != null && definition != null && definition.Name == parameterName)
                {
                    foreach (Category category in binding.Categories)
                    {
                        // Category ids are cast straight to BuiltInCategory, which is only
                        // meaningful for built-in categories.
                        if (category.Id != ElementId.InvalidElementId)
                        {
                            var builtInCategory = (BuiltInCategory)category.Id.GetValue_Integer();

                            // This can scan every element of each bound category, which is costly
                            // in large models.
                            var elements = document.GetElements(builtInCategory, null, true, false);
                            foreach (var element in elements)
                            {
                                var p = LookupParameter(element, parameterName);

                                if (p != null)
                                {
                                    return p;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies a list of categories that is a part of 'parameterName'. Can be used to clear all categories or completely reset the list.
        /// </summary>
        /// <returns>If the categories were able to be applied to a valid parameter, returns 'true'. Otherwise, returns 'false'.</returns>
        public static bool ApplyCategoriesToParameter(Document document, string parameterName, CategorySet categories)
        {
            var bindingMap = document.ParameterBindings;
            var iterator = bindingMap.ForwardIterator();
            while (iterator.MoveNext())
            {
                if (iterator.Key is InternalDefinition)
                {
                    if ((iterator.Key as InternalDefinition).Name == parameterName)
                    {
                        if (iterator.Current is ElementBinding)
                        {
                            var binding = iterator.Current as ElementBinding;
                            // The whole category list is replaced, so an empty set clears all of
                            // them.
                            binding.Categories.Clear();
                            foreach (Category category in categories)
                            {
                                binding.Categories.Insert(category);
                            }
                            // ReInsert is needed for the changed binding to take effect in the
                            // document, and it needs an open transaction.
                            bindingMap.ReInsert(iterator.Key, binding);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a list of all <see cref="BuiltInCategory"/> where 'parameterName' belongs to if it exists within the supplied
        /// <see cref="Document"/>
        /// </summary>
        public static List<BuiltInCategory> GetAllCategoriesForParameter(Document document, string parameterName)
        {
            var categories = new List<BuiltInCategory>();
            if (!String.IsNullOrEmpty(parameterName))
            {
                var iterator = document.ParameterBindings.ForwardIterator();
                while (iterator.MoveNext())
                {
                    if (iterator.Key is InternalDefinition)
                    {
                        if ((iterator.Key as InternalDefinition).Name == parameterName)
                        {
                            if (iterator.Current is ElementBinding)
                            {
                                foreach (Category category in (iterator.Current as ElementBinding).Categories)
                                {
                                    categories.Add((BuiltInCategory)category.Id.GetValue_Integer());
                                }
                            }
                            // Stops at the first definition with this name, even when its binding
                            // is not an ElementBinding.
                            break;
                        }
                    }
                }
            }
            return categories;
        }

        public static void ClearProjectParameterIdsCache()
        {
            // Setting this to null forces the project-parameter id set to be rebuilt next time;
            // call it after parameters are added or removed.
            ParameterPropertyExtensions.ProjectParameterIdsCache = null;
        }

        /// <summary>
        /// This method gets the value as a per storage type (string, int, double, elementid), as a string.
        /// </summary>
        /// <param name="parameter">the parameter to get the value from</param>
        /// <returns>string value of the parameter value</returns>
        public static string GetParameterValue(Parameter parameter)
        {
            if (parameter != null)
            {
                // A parameter with no value falls through to AsString, which gives null for
                // non-string storage.
                if (parameter.StorageType == StorageType.Integer && parameter.HasValue)
                {
                    return parameter.AsInteger().ToString();
                }
                //For doubles, return double in inches, not 'decimal feet'.
                //If changing behavior here, you will need to change the display of all Revit Property values (MepConnectableParameters)
                //  to convert feet to inches in the View.
                if (parameter.StorageType == StorageType.Double && parameter.HasValue)
                {
                    // Raw internal units with current-culture formatting. SetParameterValue and
                    // CompareParameterValues parse this with the same culture.
                    return parameter.AsDouble().ToString();
                }
                if (parameter.StorageType == StorageType.ElementId && parameter.HasValue)
                {
                    // Gives the id number, not the name of the element it refers to.
                    return parameter.AsElementId().GetValue_Integer().ToString();
                }
                return parameter.AsString();
            }
            return string.Empty;
        }

        /// <summary>
        /// This method will find the parameter and get the value as a per storage type (string, int, double, elementid), as a string.
        /// </summary>
        /// <param name="element">the element to to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="parameterValue">the string value of the parameter value</param>
        /// <returns>true if found</returns>
        private static bool LookupParameterValue(Element element, string parameterName, out string parameterValue)
        {
            // Not restricted by project or non-project kind; the first parameter found by name is
            // used.
            parameterValue = string.Empty;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);
                if (p != null)
                {
                    parameterValue = GetParameterValue(p);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a parameter to get its value as a string.
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">Value of the found parameter</param>
        /// <returns>true if the value is found</returns>
        public static bool LookupParameterValue(this Element element, string parameterName, bool wantProjectParameter, out string parameterValue)
        {
            parameterValue = string.Empty;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);
                if (p != null)
                {
                    parameterValue = GetParameterValue(p);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a parameter to get its value as a Weight value (kg)
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="parameterValue">Value of the found parameter</param>
        /// <returns>true if a double parameter is found</returns>
        private static bool LookupParameterValueAsWeight(Element element, string parameterName, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);

                if (p != null)
                {
                    // if parameter is a double, will convert into Kg
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            // Dividing by 32.174 takes the stored value per g; for example 321.74
                            // becomes 10.
                            parameterValue = AsWeightInKg(p);
                        }
                        // Returns true for any double parameter, even one with no value, which
                        // then leaves parameterValue at 0.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Convert a weight value to Kg
        /// </summary>
        private static double AsWeightInKg(Parameter parameter)
        {
            return parameter.AsDouble() / gravAccel;
        }

        /// <summary>
        /// Looks for a parameter to get its value as a Weight value (kg)
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">Value of the found parameter</param>
        /// <returns>true if the value is found</returns>
        public static bool LookupParameterValueAsWeight(Element element, string parameterName, bool wantProjectParameter, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);

                if (p != null)
                {
                    // if parameter is a double, will convert into Kg
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            parameterValue = AsWeightInKg(p);
                        }
                        return true;
                    }
                }
            }
            // Also false when the parameter exists but is not stored as a double.
            return false;
        }

        /// <summary>
        /// This method obtains the Bending Moment('lbf*in') as double value in metric values of the supplied parameter.
        /// </summary>
        /// <param name="element">the element to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="parameterValue">The bending moment('lbf*in') value as double of the parameter value with the unit of ('N*m')</param>
        private static bool LookupParameterValueAsBendingMoment(Element element, string parameterName, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);

                if (p != null)
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            // For example, a stored value of 12.161567547509795 becomes 10.
                            parameterValue = AsBendingMoment(p);
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a paramerer to get its value as a Bending Moment value('N*m').
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">Value of the found paramater</param>
        /// <returns>true if the value is found</returns>
        public static bool LookupParameterValueAsBendingMoment(Element element, string parameterName, bool wantProjectParameter, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);

                if (p != null)
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            parameterValue = AsBendingMoment(p);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Convert a Bending Moment value to default unit('lbf*in')
        /// </summary>
        private static double AsBendingMoment(Parameter parameter)
        {
            // Plain division by bendingConversionFactor with no unit-type check, so a parameter
            // that already holds these units is converted again.
            return parameter.AsDouble() / bendingConversionFactor;
        }

        /// <summary>
        /// This method gets the value as a double.
        /// </summary>
        /// <param name="element">the element to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="parameterValue">the double value of the parameter value</param>
        private static bool LookupParameterValueAsDouble(Element element, string parameterName, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);
                if (p != null)
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            // Internal Revit units, for example feet for lengths; no conversion is
                            // applied.
                            parameterValue = p.AsDouble();
                        }
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Looks for a paramerer to get its value as a double.
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">Value of the found paramater</param>
        /// <returns>true if the value is found</returns>
        public static bool LookupParameterValueAsDouble(Element element, string parameterName, bool wantProjectParameter, out double parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);

                if (p != null)
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        if (p.HasValue)
                        {
                            parameterValue = p.AsDouble();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This method gets the value as a integer.
        /// </summary>
        /// <param name="element">the element to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="parameterValue">the integer value of the parameter value</param>
        private static bool LookupParameterValueAsInteger(Element element, string parameterName, out int parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);

                if (p != null)
                {
                    if (p.StorageType == StorageType.Integer)
                    {
                        if (p.HasValue)
                        {
                            parameterValue = p.AsInteger();
                        }
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Looks for a paramerer to get its value as an integer.
        /// </summary>
        /// <param name="element">Element to search</param>
        /// <param name="parameterName">Name of the parameter to search for</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">Value of the found paramater</param>
        /// <returns>true if the value is found</returns>
        public static bool LookupParameterValueAsInteger(Element element, string parameterName, bool wantProjectParameter, out int parameterValue)
        {
            parameterValue = 0;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);

                if (p != null)
                {
                    if (p.StorageType == StorageType.Integer)
                    {
                        if (p.HasValue)
                        {
                            parameterValue = p.AsInteger();
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This method gets the name (as a string) of the Revit element from the element id that the parameter holds. For example,
        /// this method can find the wall type name from a wall instance as the wall instance's type is stored as an elementid parameter.
        /// </summary>
        /// <param name="element">the element to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="parameterValue">the string value of the element of the parameter value</param>
        private static bool LookupParameterValueAsElementIdName(Element element, string parameterName, out string parameterValue)
        {
            parameterValue = string.Empty;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName);

                if (p != null)
                {
                    if (p.StorageType == StorageType.ElementId)
                    {
                        if (p.HasValue)
                        {
                            var valueElement = element.Document.GetElement(p.AsElementId());
                            if (valueElement != null && valueElement.IsValidObject)
                            {
                                parameterValue = valueElement.Name;
                            }
                        }
                        // True for any ElementId parameter. The value stays empty when it has no
                        // value or points to a missing or invalid element.
                        return true;
                    }
                }

                // A parameter of another storage type is looked up again and read as a generic
                // string.
                return LookupParameterValue(element, parameterName, out parameterValue);
            }

            return false;
        }
        /// <summary>
        /// This method gets the name (as a string) of the Revit element from the element id that the parameter holds. For example,
        /// this method can find the wall type name from a wall instance as the wall instance's type is stored as an elementid parameter.
        /// </summary>
        /// <param name="element">the element to find the parameter to get the value from</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <param name="wantProjectParameter">true if it should be a project parameter</param>
        /// <param name="parameterValue">the string value of the element of the parameter value</param>
        public static bool LookupParameterValueAsElementIdName(Element element, string parameterName, bool wantProjectParameter, out string parameterValue)
        {
            parameterValue = string.Empty;

            if (!String.IsNullOrEmpty(parameterName))
            {
                var p = LookupParameter(element, parameterName, wantProjectParameter);

                if (p != null)
                {
                    if (p.StorageType == StorageType.ElementId)
                    {
                        if (p.HasValue)
                        {
                            var valueElement = element.Document.GetElement(p.AsElementId());
                            if (valueElement != null && valueElement.IsValidObject)
                            {
                                parameterValue = valueElement.Name;
                            }
                        }
                        return true;
                    }
                }

                // Same fallback as the private overload, but it keeps the project or non-project
                // filter.
                return LookupParameterValue(element, parameterName, wantProjectParameter, out parameterValue);
            }

            return false;
        }

        /// <summary>
        /// Looks for all parameters by name.
        /// </summary>
        public static IEnumerable<Parameter> LookupParameters(Element element, string parameterName)
        {
            if (element != null)
                return element.GetParameters(parameterName);

            // Never null, so callers can enumerate the result directly.
            return new Parameter[] { };
        }

        /// <summary>
        /// Looks for a parameter by name. Caller must check for null before using value.
        /// </summary>
        private static Parameter LookupParameter(Element element, string parameterName)
        {
            // Elements that were deleted or invalidated yield null instead of throwing.
            if (element != null && element.IsValidObject)
            {
                return element.LookupParameter(parameterName);
            }
            return null;
        }

        /// <summary>
        /// Looks for a parameter by name. Caller must check for null before using value.
        /// </summary>
        public static Parameter LookupParameter(Element element, string parameterName, bool wantProjectParameter = false)
        {
            var parameter = LookupParameter(element, parameterName);

            if (parameter != null)
            {
                // Always fetched, even when the first parameter found is already of the wanted
                // kind.
                var projectParameterIds = element.Document.GetAllProjectParameterIds();
                var isProjectParameter = IsProjectParameter(parameter, projectParameterIds);

                // Element.LookupParameter returns one arbitrary match when names repeat, so it is
                // checked against the wanted kind.
                if ((wantProjectParameter && !isProjectParameter) || (!wantProjectParameter && isProjectParameter))
                {
                    // Stays null if no parameter of the wanted kind exists, even though one with
                    // this name was found.
                    parameter = null;

                    //We might have multiple parameters with the same name and not necessarily found the right one, so look at all parameters.
                    foreach (Parameter p in LookupParameters(element, parameterName))
                    {
                        isProjectParameter = IsProjectParameter(p, projectParameterIds);
                        if ((wantProjectParameter && isProjectParameter) || (!wantProjectParameter && !isProjectParameter))
                        {
                            parameter = p;
                            break;
                        }
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Checks if a parameter is from a project parameter or a shared paramter or even a built-in parameter.
        /// </summary>
        /// <param name="parameter">The parameter that we want to check is from a project parameter.</param>
        /// <returns>True if it is project parameter; False if it is not a project parameter (can also be a built-in or shared parameter).</returns>
        private static bool IsProjectParameter(Parameter parameter, HashSet<ElementId> projectParameterIds)
        {
            //Built-in parameters contain null InternalDefinition.  YOU MUST include that check!
            bool isProjectParameter = false;
            // Shared parameters can also have an InternalDefinition; only membership in the
            // project id set decides the result.
            var internalDef = parameter.Definition as InternalDefinition;
            if (internalDef != null)
            {
                isProjectParameter = projectParameterIds.Contains(internalDef.Id);
            }
            return isProjectParameter;
        }

        /// <summary>
        /// Looks for a parameter by name.
        /// </summary>
        /// <param name="connectable">Connector containing the parameter.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="wantProjectParameter">If the project parameter is desired or not</param>
        /// <returns>The parameter value as a string.  If the parameter is not found, then returns blank string.</returns>
        public static string GetParameterStringAssert(ConnectableBase connectable, string parameterName, bool wantProjectParameter)
        {
            return GetParameterStringAssert(connectable.Element, parameterName, wantProjectParameter);
        }


        /// <summary>
        /// Looks for a parameter by name.
        /// </summary>
        /// <param name="element">Element containing the parameter.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="wantProjectParameter">If the project parameter is desired or not</param>
        /// <returns>The parameter value as a string.  If the parameter is not found, then returns blank string.</returns>
        public static string GetParameterStringAssert(Element element, string parameterName, bool wantProjectParameter)
        {
            //Look for the parameter and use it if present.
            var p = LookupParameterAssert(element, parameterName, wantProjectParameter);
            // A missing parameter returns an empty string, never null; a string parameter with no
            // value can still give null below.
            if (p == null)
                return String.Empty;

            if (p.StorageType == StorageType.String)
                return p.AsString();

            // Non-string values come back formatted with display units, unlike GetParameterValue,
            // which returns raw internal numbers.
            return p.AsValueString();
        }


        /// <summary>
        /// Looks for a parameter by name.
        /// </summary>
        /// <param name="connectable">Connector containing the parameter.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="wantProjectParameter">If the project parameter is desired or not</param>
        /// <returns>The parameter value as a double.  If the parameter is not found, then returns 0.</returns>
        public static double GetParameterDoubleAssert(ConnectableBase connectable, string parameterName, bool wantProjectParameter)
        {
            return GetParameterDoubleAssert(connectable.Element, parameterName, wantProjectParameter);
        }


        /// <summary>
        /// Looks for a parameter by name.
        /// </summary>
        /// <param name="element">Element containing the parameter.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="wantProjectParameter">If the project parameter is desired or not</param>
        /// <returns>The parameter value as a double.  If the parameter is not found, then returns 0.</returns>
        public static double GetParameterDoubleAssert(Element element, string parameterName, bool wantProjectParameter)
        {
            //Look for the parameter and use it if present.
            var p = LookupParameterAssert(element, parameterName, wantProjectParameter);
            if (p == null)
                return 0;

            if (p.StorageType == StorageType.Double)
                return p.AsDouble();

            // Non-double storage gives 0, which cannot be told apart from a real zero.
            return 0;
        }


        /// <summary>
        /// Will look for a parameter.
        /// Caller must check for null before using the value of the parameter.
        /// </summary>
        public static Parameter LookupParameterAssert(Element element, string parameterName, bool wantProjectParameter = false)
        {
            //Look for the parameter and use it if present.
            return LookupParameter(element, parameterName, wantProjectParameter);
        }


        /// <summary>
        /// This method sets the value as a per storage type (string, int, double, elementid), as a string, when the value is not null
        /// </summary>
        /// <param name="p">the parameter to set the value of</param>
        /// <param name="value">the value to set as a string</param>
        public static void SetParameterValue(Parameter p, string value)
        {
            if (p != null)
            {
                if (p.StorageType == StorageType.Integer)
                {
                    int intValue;
                    // A value that fails to parse is silently ignored and the parameter is left
                    // unchanged.
                    if (int.TryParse(value, out intValue))
                    {
                        // Writes only when the value differs, which avoids needless model changes.
                        if (!p.HasValue || (p.AsInteger() != intValue))
                        {
                            p.Set(intValue);
                        }
                    }
                }
                //For doubles, set in inches, not 'decimal feet'.
                //If changing behavior here, you will need to change the display of all Revit Property values (MepConnectableParameters)
                //  to convert feet to inches in the View.
                else if (p.StorageType == StorageType.Double)
                {
                    double doubleValue;
                    // Parsed with the current culture and written as-is in internal units; no
                    // inch-to-foot conversion happens here.
                    if (double.TryParse(value, out doubleValue))
                    {
                        if (!p.HasValue || (p.AsDouble() != doubleValue))
                        {
                            p.Set(doubleValue);
                        }
                    }
                }
                else if (p.StorageType == StorageType.ElementId)
                {
                    int intValue;
                    if (int.TryParse(value, out intValue))
                    {
                        // Always written, with no check against the current value.
                        var elementIdValue = ElementIdUtils.New(intValue);
                        p.Set(elementIdValue);
                    }
                }
                else
                {
                    // A null value is written when it differs, so for a string parameter null
                    // clears it.
                    if (!p.HasValue || (p.AsString() != value))
                    {
                        p.Set(value);
                    }
                }
            }
        }

        /// <summary>
        /// This method sets the value as a per storage type (string, int, double, elementid), as a string, when the value is not null,
        /// retrying if there is an error.
        /// </summary>
        /// <param name="parameter">the parameter to set the value for</param>
        /// <param name="value">the value to set as a string</param>
        /// <param name="numberOfRetries">number of times to retry setting the value if it fails</param>
        public static void SetParameterValueWithRetry(this Parameter parameter, string value, int numberOfRetries = 4)
        {
            if (parameter != null)
            {
                // The first call plus retries up to and including retry == numberOfRetries: with
                // the default of 4 that is 6 attempts in all. A negative count still allows 2.
                var retry = 0;
                while (true)
                {
                    try
                    {
                        // Each attempt only repeats the same call at once with no change, so it
                        // helps only with failures that clear up between calls.
                        SetParameterValue(parameter, value);
                        break;
                    }
                    catch (Exception e)
                    {
                        Log.Instance.Error(e);
                        if (retry > numberOfRetries)
                            break;
                        retry++;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Compares a parameter value with another value by checking on the storage type of the parameter first.
        /// </summary>
        /// <param name="parameter"> specialized paramter to be used for comparison.</param>
        /// <param name="value"> double or string that will be compared to the value of the parameter</param>
        /// <returns>
        /// True if the value of the parameter matches the value provided,
        /// false if the parameter does not or if there is an error.
        /// </returns>
        public static bool CompareParameterValues(Parameter parameter, double value)
        {
            return ParameterHelper.CompareParameterValues(parameter, value.ToString());
        }

        /// <summary>
        /// Compares a parameter value with another value by checking on the storage type of the parameter first.
        /// </summary>
        /// <param name="parameter"> specialized paramter to be used for comparison.</param>
        /// <param name="value"> double or string that will be compared to the value of the parameter</param>
        /// <returns>
        /// True if the value of the parameter matches the value provided,
        /// false if the parameter does not or if there is an error.
        /// </returns>
        public static bool CompareParameterValues(Parameter parameter, string value)

        {
            // A null parameter throws here, because this switch is outside every try block.
            switch (parameter.StorageType)
            {

                case StorageType.Double:
                    try
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        // Absolute tolerance of 0.0001 in internal units, for example 1.00005
                        // matches 1.0.
                        if (Math.Abs(parameter.AsDouble() - Convert.ToDouble(value)) < .0001)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        return false;
                    }

                case StorageType.Integer:
                    try
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        // Convert.ToInt32 throws for text that is not a whole number in the int
                        // range, and the catch then returns false.
                        if (parameter.AsInteger() == Convert.ToInt32(value))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        return false;
                    }

                case StorageType.String:
                    try
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        // Exact, case-sensitive match; a null stored string equals only a null
                        // value.
                        if (ParameterHelper.GetParameterValue(parameter) == value)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        return false;
                    }

                default:
                    try
                    {
                        // ElementId storage compares the id number written as a string.
                        if (ParameterHelper.GetParameterValue(parameter) == value)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        var paramValue = ParameterHelper.GetParameterValue(parameter);
                        return false;
                    }
            }
        }
        /// <summary>
        /// This method sets the value as a per storage type (string, int, double, elementid), that was passed in as a double to a string, when the value is not null,
        /// retrying if there is an error.
        /// </summary>
        /// <param name="parameter">the parameter to set the value for</param>
        /// <param name="value">the value to set as a string</param>
        /// <param name="numberOfRetries">number of times to retry setting the value if it fails</param>
        public static void SetParameterValueWithRetry(this Parameter parameter, double value, int numberOfRetries = 4)
        {
            // Formatted with the current culture, matching the double.TryParse used by
            // SetParameterValue.
            SetParameterValueWithRetry(parameter, value.ToString(), numberOfRetries);
        }

        /// <summary>
        /// This method sets the value as a per storage type (string, int, double, elementid), that was passed in as a int to a string, when the value is not null,
        /// retrying if there is an error.
        /// </summary>
        /// <param name="parameter">the parameter to set the value for</param>
        /// <param name="value">the value to set as a string</param>
        /// <param name="numberOfRetries">number of times to retry setting the value if it fails</param>
        public static void SetParameterValueWithRetry(this Parameter parameter, int value, int numberOfRetries = 4)
        {
            SetParameterValueWithRetry(parameter, value.ToString(), numberOfRetries);
        }

        /// <summary>
        /// This method sets the value as a per storage type (string, int, double, elementid), that was passed in as a elementid to a string, when the value is not null,
        /// retrying if there is an error.
        /// </summary>
        /// <param name="parameter">the parameter to set the value for</param>
        /// <param name="value">the value to set as a string</param>
        /// <param name="numberOfRetries">number of times to retry setting the value if it fails</param>
        public static void SetParameterValueWithRetry(this Parameter parameter, ElementId value, int numberOfRetries = 4)
        {
            // Writes the id number; a null value throws here, before the retry loop.
            SetParameterValueWithRetry(parameter, value.GetValue_Integer().ToString(), numberOfRetries);
        }
    }
}
