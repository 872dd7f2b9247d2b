/*
 * Groups the per-row spool settings with options for the whole run (sheet creation, minimum cut
 * length, what to do with a pipe once a spool limit is reached, and where cuts go) and turns them
 * all into JSON. Creating an instance also writes two conversion flags on the shared
 * HELPERS.Application object.
 */
using System.Collections.ObjectModel;
using ObroLix.HELPERS;

namespace ObroLix.Spools
{
    internal class AutoSpoolSettingSet
    {
        public bool ConvertedInDialog { get; set; }
        public bool ConvertedInExecute { get; set; }
        public ObservableCollection<AutoSpoolSetting> AutoSpoolSettings { get; set; }
        public bool CreateSheets { get; set; }
        public double CutPipeMin { get; set; }
        public SplitPipeSelect IfSpoolMaxReached { get; set; }
        public SplitPipeJoint PipeCutPlacementOpt { get; set; }
        public bool SingleEltSpoolsFitAcc { get; set; }
        public AutoSpoolSettingSet()
        {
            AutoSpoolSettings = new ObservableCollection<AutoSpoolSetting>();
            
            // Every new instance resets this shared state: the dialog flag goes to false and the
            // process flag to true.
            HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog = false;
            HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess = true;
            CreateSheets = false;
            CutPipeMin = 3;
            IfSpoolMaxReached = SplitPipeSelect.ExcludePipe;
            PipeCutPlacementOpt = SplitPipeJoint.Joint;
            SingleEltSpoolsFitAcc = false;
        }
        public string Serialize()
        {
            // Newtonsoft writes enums as numbers by default, so the constructor's defaults
            // ExcludePipe and Joint come out as 1 and 0.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        public enum SplitPipeJoint
        {
            Joint,
            Coupling,
            None
        }
        public enum SplitPipeSelect
        {
            TakePipe,
            ExcludePipe,
            CutPipe
        }
    }
}
