/*
 * Wraps a SharedParameterLoader for the BradeLiaBIM_SharedParameters.txt file and hands it out
 * through one shared instance. Get builds that instance and rebuilds it while loading keeps
 * failing. The file and its two definition groups are resolved lazily on first access. The load
 * methods pass either a whole group or selected (group, name) pairs to the loader for one
 * category.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;

namespace BradeLia.Revit.SharedParameters
{ 
    /// <summary>
    /// Callers reach it only through Get, because the constructor is private.
    /// </summary>
    internal class BradeLiaBIM_ParamManager
    {
        internal const string SharedParameterFile_Name = "BradeLiaBIM_SharedParameters";
        /// <summary>
        /// The three lazies stay null when the loader fails, so members that read them are valid
        /// only while LoadFailed is false.
        /// </summary>
        private Lazy<DefinitionFile> _file;
        private Lazy<DefinitionGroup> _hangersGroup;
        private Lazy<DefinitionGroup> _bradeliaCommonGroup;
        private static Lazy<BradeLiaBIM_ParamManager> _instance;

        private SharedParameterLoader ParamLoader { get; }
        /// <summary>
        /// Reports true when the constructor stopped early and left ParamLoader null.
        /// </summary>
        internal bool LoadFailed => ParamLoader?.LoadFailed ?? true;

        internal DefinitionFile File => _file.Value;
        internal DefinitionGroup Group_Hangers => getDefintionGroup(_hangersGroup, BradeLiaBIMParamGroup.Hangers);
        internal DefinitionGroup Group_BradeLiaCommon => getDefintionGroup(_bradeliaCommonGroup, BradeLiaBIMParamGroup.BradeLiaCommon);

        /// <summary>
        /// The group argument is not read; the result comes entirely from the lazy, whose own
        /// factory already names the group by its description.
        /// </summary>
        private DefinitionGroup getDefintionGroup(Lazy<DefinitionGroup> lazyLoader, BradeLiaBIMParamGroup group)
        {
            var x = lazyLoader?.Value;
            return lazyLoader.Value;
        }
        private static BradeLiaBIM_ParamManager Instance => _instance.Value;

        internal static BradeLiaBIM_ParamManager Get(Autodesk.Revit.ApplicationServices.Application app)
        {
            // Reading _instance.Value here forces construction, so a failed load is retried on the
            // next call. Once a load succeeds, the app passed to later calls is ignored.
            if (_instance?.Value?.ParamLoader == null || _instance.Value.LoadFailed)
                _instance = new Lazy<BradeLiaBIM_ParamManager>(() => new BradeLiaBIM_ParamManager(app));
            return Instance;
        }

        /// <summary>
        /// Built once when the type is initialised, from the folder the running app reports.
        /// </summary>
        private static string BradeLiaSharedParam_FileLocation { get; } = $@"{BradeLia.Revit.Application.RevitRunTime.BradeLiaApp.SharedParametersFileLocation}\BradeLiaBIM_SharedParameters.txt";

        private BradeLiaBIM_ParamManager(Autodesk.Revit.ApplicationServices.Application app)
        {
            // If the load fails, the constructor returns before assigning ParamLoader, which
            // leaves LoadFailed true.
            var loader =new SharedParameterLoader(app, BradeLiaSharedParam_FileLocation);
            if (loader.LoadFailed)
                return;
            this.ParamLoader = loader;
            _file = new Lazy<DefinitionFile>(() => ParamLoader.SharedParameterFile);
            // Group lookups go by the enum's description text, not by its name.
            _hangersGroup = new Lazy<DefinitionGroup>(() => ParamLoader.GetGroup(BradeLiaBIMParamGroup.Hangers.GetDescription()));
            _bradeliaCommonGroup = new Lazy<DefinitionGroup>(() => ParamLoader.GetGroup(BradeLiaBIMParamGroup.BradeLiaCommon.GetDescription()));
        }

        /// <summary>
        /// Loads only the listed (group, parameter name) pairs into the document for the given
        /// category.
        /// </summary>
        internal void LoadHWPDefinitions(Document doc, BuiltInCategory categoryToLoadParamsTo, List<(BradeLiaBIMParamGroup, string)> parametersToAdd)
        {
            loadDefinitions(doc, categoryToLoadParamsTo, parametersToAdd);
        }

        /// <summary>
        /// Loads every definition in the common group, first resolving that group through its lazy.
        /// </summary>
        internal void LoadCommonDefinitions(Document doc, BuiltInCategory categoryToLoadParamsTo)
        {
            loadDefinitions(doc, Group_BradeLiaCommon, categoryToLoadParamsTo);
        }
        private void loadDefinitions(Document doc, DefinitionGroup group, BuiltInCategory categoryToLoadParamsTo)
        {
            ParamLoader.LoadGroupIntoDocument(doc, group, categoryToLoadParamsTo);
        }

        private void loadDefinitions(Document doc, BuiltInCategory categoryToLoadParamsTo, List<(BradeLiaBIMParamGroup, string)> parametersToAdd)
        {
            ParamLoader.LoadGroupIntoDocument(doc, categoryToLoadParamsTo, parametersToAdd);
        }

        internal Definition GetDefinition(BradeLiaBIMParamGroup group, string paramName)
        {
            // The group is matched by the enum's description, as in the constructor's lazies.
            return ParamLoader.GetDefinition(group.GetDescription(), paramName);
        }
    }
}
