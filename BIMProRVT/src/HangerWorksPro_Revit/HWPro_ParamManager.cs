/*
 * Holds the Revit-side check for hanger parameters and the abstract base that HangerWorksPro
 * commands run through. HWPro_ParamManager looks up the family version parameter definition once
 * per session, checks whether that definition is bound in a document and, if not, whether the
 * model holds fabrication hangers. IHangerWorksProCommand wraps a run in a named transaction
 * group: it loads shared parameters once per document title and calls Initialize, which can open a
 * first transaction and disables the hanger updater. It then runs RunMethod if validation passes
 * and commits and assimilates, or rolls everything back on an exception.
 */
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.SharedParameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit
{
  // This class is an addendum to the parameter manager object defined in the parent repository
  class HWPro_ParamManager
  {
    #region "Properties"
    /// <summary>
    /// Shared parameter manager for the Revit application, taken from BradeLiaBIM_ParamManager.Get
    /// rather than built here.
    /// </summary>
    private BradeLiaBIM_ParamManager ParamManager { get; set; }
    /// <summary>
    /// Static, so every instance shares one lazy lookup; the lambda captures the ParamManager of
    /// the first instance that got past the load check.
    /// </summary>
    private static Lazy<Autodesk.Revit.DB.Definition> _mbVersionParamDefintion;
    private static Autodesk.Revit.DB.Definition MB_VersionParamDefintion => _mbVersionParamDefintion?.Value;
    bool LoadFailed { get; }
    #endregion

    #region "Constructor"
    internal HWPro_ParamManager(Autodesk.Revit.ApplicationServices.Application app)
    {
      ParamManager = BradeLiaBIM_ParamManager.Get(app);
      if (ParamManager.LoadFailed)
        return;

      // Assigned only once per session; later instances reuse the existing Lazy and its cached
      // result.
      if (_mbVersionParamDefintion == null)
      {
        _mbVersionParamDefintion = new Lazy<Autodesk.Revit.DB.Definition>(() =>
        {
          return ParamManager.GetDefinition(BradeLia.Common.Enumerations.BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.FamilyVersion.Name);
        });
      }
      // Reading the property forces the lazy lookup now, so a definition that cannot be found
      // marks this instance as failed before any document is touched.
      LoadFailed = MB_VersionParamDefintion == null ? true : false;
    }
    #endregion

    #region "Methods"
    /// <summary>
    /// Returns early when the definition lookup failed or the document has no parameter bindings;
    /// otherwise it checks whether the version parameter is bound and, only if it is not, queries
    /// the model for fabrication hangers.
    /// </summary>
    internal void LoadHWProParams(Autodesk.Revit.DB.Document doc)
    {
      if (LoadFailed)
        return;
      if (doc?.ParameterBindings == null)
        return;

      if (hangerParametersMissing(doc))
        documentContainsFabHangers(doc);
    }

    bool hangerParametersMissing(Autodesk.Revit.DB.Document doc)
    {
      // This guard also covers an instance whose constructor returned early on a failed manager
      // load, where LoadFailed keeps its default false while the definition may be absent.
      if (MB_VersionParamDefintion == null)
        return false;
      return !doc.ParameterBindings.Contains(MB_VersionParamDefintion);
    }

    bool documentContainsFabHangers(Autodesk.Revit.DB.Document doc)
    {
      // Collects fabrication parts in the fabrication hanger category and compares the id count
      // with zero: a model with three hangers gives 3 > 0, true, and a model with none gives 0 >
      // 0, false.
      return new Autodesk.Revit.DB.FilteredElementCollector(doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_FabricationHangers).OfClass(typeof(Autodesk.Revit.DB.FabricationPart)).ToElementIds().Count > 0;
    }
    #endregion

    #region "Fields"
    /// <summary>
    /// Pairs of shared parameter group and parameter name; most belong to the Hangers group, with a
    /// few in the common group.
    /// </summary>
    static List<ValueTuple<BradeLiaBIMParamGroup, string>> fabHangerParameters = new List<ValueTuple<BradeLiaBIMParamGroup, string>>
    {
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1ConnectionType.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1ConnectionType.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1Description.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1Offset.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1RuleName.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1StructureFamily.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1StructureThickness.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1StructureType.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1Type.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2ConnectionType.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2Description.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2Offset.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2RuleName.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2StructureFamily.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2StructureThickness.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2StructureType.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2Type.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod1AnchorExtension.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod1CutLength.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod1Diameter.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod1LowerExtension.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod2AnchorExtension.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod2CutLength.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod2Diameter.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod2LowerExtension.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.CutLength.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.StrutExtension.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.StrutSpanBetweenRods.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.SupportedMaterial.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.SupportedService.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.RuleName.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor1RuleId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Anchor2RuleId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.HangerSetId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod1StructureId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.Hangers, BradeLia.Data.KeyDefs.HangerWorksPro.Rod2StructureId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.ChildIds.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.FamilyVersion.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.OwnerId.Name),
      new ValueTuple<BradeLiaBIMParamGroup, string>(BradeLiaBIMParamGroup.BradeLiaCommon, BradeLia.Data.KeyDefs.BradeLia.RuleId.Name)
    };
    #endregion
  }

  /// <summary>
  /// Name and SubGroup are read through GetCommand and GetSubGroup; derived commands can override
  /// RequireParametersLoading and ManageTransactions to change how ExecuteManually prepares and
  /// finishes a run.
  /// </summary>
  public abstract class IHangerWorksProCommand : IBradeliaCommand_Revit, ITransactionManager
  {
    #region "Properties"
    public override BradeLia.Common.Products.BradeLiaProduct BradeLiaProduct => BradeLia.Common.Products.BradeLiaProducts.HangerWorksPro;
    public override string SubGroup => GetSubGroup();
    public override string Name => GetCommand();
    /// <summary>
    /// When true, ExecuteManually loads shared parameters into the document the first time a
    /// command runs against that document title.
    /// </summary>
    internal virtual bool RequireParametersLoading => true;

    // This should catch any exceptions thrown under manual execution
    internal Autodesk.Revit.UI.Result ExecuteIdling()
    {
      // Starts as Succeeded; when Execute throws, the exception is logged and not rethrown, and
      // this initial value is what the caller receives.
      Autodesk.Revit.UI.Result result = Autodesk.Revit.UI.Result.Succeeded;
      try
      {
        result = Execute();
      }
      catch (Exception e)
      {
        BradeLia.Logging.Log.Instance.Error(e);
      }

      return result;
    }
    #endregion

    #region "Transaction Management"
    /// <summary>
    /// Every transaction opened by startNewTransaction, in start order; finished ones stay in the
    /// list, so its count keeps growing and feeds the numbering of transaction names.
    /// </summary>
    List<Autodesk.Revit.DB.Transaction> _transactions = new List<Autodesk.Revit.DB.Transaction>();
    // This parameter will be false by default. If set to true, then transactions will be committed
    // automatically in ExecuteManually(), making commitment of transactions unnecessary.
    // If left as false, transactions must be committed on their own using CommitAll or CommitAndStartNewTransation
    public virtual bool ManageTransactions => false;

    /// <summary>
    /// Everything still started is committed first, then a fresh transaction is opened under the
    /// next number, so the command keeps one open transaction.
    /// </summary>
    public void CommitAndStartNewTransation()
    {
      CommitAll();
      startNewTransaction();
    }

    public void RollbackAndStartNewTransaction()
    {
      // Only the most recent transaction is rolled back, and Last throws when no transaction has
      // been started yet.
      _transactions.Last().RollBack();
      startNewTransaction();
    }

    public void CommitAll()
    {
      // The filter skips null, invalid and already finished transactions, so calling CommitAll
      // twice commits each one once; ToList takes a snapshot before the loop commits and disposes.
      foreach (var transaction in _transactions.Where(x => x != null && x.IsValidObject && x.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started).ToList())
      {
        BradeLia.Logging.Log.Instance.Info($"Transaction {transaction.GetName()} committed");
        transaction.Commit();
        transaction.Dispose();
      }
    }
    #endregion

    public void RollBack()
    {
      // Same filter as CommitAll; ExecuteManually calls this on an exception so open transactions
      // end before the group is rolled back.
      foreach (var transaction in _transactions.Where(x => x != null && x.IsValidObject && x.GetStatus() == Autodesk.Revit.DB.TransactionStatus.Started).ToList())
      {
        BradeLia.Logging.Log.Instance.Info($"Transaction {transaction.GetName()} rolled back");
        transaction.RollBack();
        transaction.Dispose();
      }
    }

    #region "Methods"
    /// <summary>
    /// Static, so it lasts across commands for the session; it holds document titles, so two
    /// documents with the same title count as one and only the first gets the load.
    /// </summary>
    static List<string> modelsWithAddedParams { get; } = new List<string>();

    /// <summary>
    /// The first transaction opens only when the command manages its own transactions; the hanger
    /// updater is disabled in every case.
    /// </summary>
    public void Initialize()
    {
      if (ManageTransactions)
        startNewTransaction();

      HangerWorksPro_Revit.FabPartHangerUpdating.FabPartHanger_Updater.Disable();
    }

    private void startNewTransaction(string transactionName = null)
    {
      // Names combine the command name, the current list count and the optional suffix: with Name
      // Place, two earlier transactions and no suffix, the name is [Place.2].
      var name = $"[{Name}.{_transactions.Count}]{transactionName}";
      var trans = new Autodesk.Revit.DB.Transaction(Doc, name);
      trans.Start();
      _transactions.Add(trans);
      BradeLia.Logging.Log.Instance.Info($"Transaction {name} started");
    }

    // Routine called by Idling Handler to manually execute the command
    internal override Autodesk.Revit.UI.Result ExecuteManually()
    {
      Autodesk.Revit.UI.Result result;
      // All transactions of one run live inside this group, so Assimilate merges them into a
      // single undo step named after the command.
      using (Autodesk.Revit.DB.TransactionGroup tg = new Autodesk.Revit.DB.TransactionGroup(Doc, Name))
      {
        try
        {
          tg.Start();

          // Bit of a hackery attempt to stop API exceptions about parameters not being added to a model
          if (RequireParametersLoading && !modelsWithAddedParams.Contains(Doc.Title))
          {
            BradeLia.Revit.SharedParameters.BradeLia_SharedParamManager.Instance.LoadParameters(Doc);
            // The title is recorded only after LoadParameters returns, so if it throws, the catch
            // rolls back and the next run tries the load again.
            modelsWithAddedParams.Add(Doc.Title);
          }
          
          Initialize();
          // When validation fails, RunMethod is skipped and the result is Failed, yet the group is
          // still assimilated below.
          result = ValidationPassed ? RunMethod() : Autodesk.Revit.UI.Result.Failed;

          // If the derived command defined ManageTransactions = true then transactions should all be committed and running within the transaction group
          if (ManageTransactions)
            CommitAll();

          // Without ManageTransactions, CommitAll is not called here, so closing any transactions
          // is left to RunMethod.
          tg.Assimilate();
        }
        catch (Exception ex)
        {
          // Open transactions are rolled back first so the group has no running transaction when
          // it is rolled back itself.
          RollBack();
          tg.RollBack();
          BradeLia.Logging.Log.Instance.Error(ex);
          result = Autodesk.Revit.UI.Result.Failed;
        }
      }
      return result;
    }
    #endregion

    #region "Login Validation"
    /// <summary>
    /// validate passes at once when RequireLogin is false and otherwise follows this flag from the
    /// REST client singleton.
    /// </summary>
    public static bool IsAuthenticated => BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsAuthenticated;
    // An override of the abstract validator from BradeLiaCommand_Revit to add in a method for detecting if the product has been authenticated
    private protected override bool validate() => !RequireLogin ? true : IsAuthenticated;
    #endregion
  }
}
