/*
 * Constant server roots and path templates for the REST endpoints, plus one user-facing message.
 * Callers append a path to one of the two server roots; templates containing {id} or {packageid}
 * need that placeholder replaced before the request is sent. The class holds no state and no
 * logic, so changing a value changes every request built from it.
 */
namespace PriraFen.Controllers_CAD
{
    public class Config
    {
        public const string SERVER_DEMO = "http://dev.company.example";

        /// <summary>
        /// This root already carries a path segment, so each API path is appended after that
        /// segment and not at the host root.
        /// </summary>
        public const string SERVER_PROD = "https://www.company.example/intranet";

        public const string API_AUTHENTICATE = "/cadapi/authenticate";

        // BillOfMaterials
        public const string API_GET_BOM = "/cadapi/billofmaterials";
        public const string API_POST_BOM = "/cadapi/billofmaterials";

        // All Task Items
        public const string API_GET_ITMS = "/cadapi/itms?PackageID={packageid}";
        public const string API_GET_ITMS_BY_ID = "/cadapi/itms/{id}";
        /// <summary>
        /// Update, read-by-id and delete share this path, so the id placeholder must be replaced in
        /// each case.
        /// </summary>
        public const string API_PUT_ITMS = "/cadapi/itms/{id}";
        public const string API_POST_ITMS = "/cadapi/itms";
        public const string API_DELETE_ITMS = "/cadapi/itms/{id}";

        // CutInfo
        public const string API_GET_CUT_INFO = "/cadapi/cutinfo";
        public const string API_POST_CUT_INFO = "/cadapi/cutinfo";
        public const string API_PUT_CUT_INFO = "/cadapi/cutinfo/{id}";
        public const string API_DELETE_CUT_INFO = "/cadapi/cutinfo/{id}";

        // CutList
        public const string API_GET_CUTLIST = "/cadapi/cutlists";
        public const string API_POST_CUTLIST = "/cadapi/cutlists";
        public const string API_PUT_CUTLIST = "/cadapi/cutlists/{id}";

        // ForgeJobs
        public const string API_GET_JOBS = "/cadapi/jobs";
        public const string API_POST_JOB = "/cadapi/jobs";

        // ForgeStatus
        public const string API_POST_STATUS = "/cadapi/status";
        public const string API_GET_STATUS = "/cadapi/status/{id}";

        // ForgeSpoolMaterials
        public const string API_GET_MATERIALS = "/cadapi/spoolmaterial";
        public const string API_POST_MATERIAL = "/cadapi/spoolmaterial";
        public const string API_PUT_MATERIAL = "/cadapi/spoolmaterial/{id}";
        public const string API_DELETE_MATERIAL = "/cadapi/spoolmaterial/{id}";

        public const string API_GET_PACKAGES = "/cadapi/packages";
        public const string API_POST_PACKAGE = "/cadapi/packages";
        public const string API_PUT_PACKAGE_FLOW = "/cadapi/packages/{id}";

        public const string API_GET_SPOOLS = "/cadapi/spools";
        public const string API_GET_SPOOL = "/cadapi/spools/{id}";
        public const string API_POST_SPOOL = "/cadapi/spools";
        public const string API_PUT_SPOOL = "/cadapi/spools/{id}";
        /// <summary>
        /// Upload path for a spool's file, keyed by the same {id} as the other spool endpoints.
        /// </summary>
        public const string API_PUT_FILE = "/cadapi/spools/{id}/upload";
        public const string API_GET_STAGE = "/cadapi/spools/{id}/stage";

        public const string API_GET_WELDS = "/cadapi/weldinfo";
        public const string API_POST_WELD = "/cadapi/weldinfo";
        public const string API_PUT_WELD = "/cadapi/weldinfo/{id}";
        public const string API_DELETE_WELD = "/cadapi/weldinfo/{id}";

        // Forge Drawing
        public const string API_GET_DWG_BY_PKG = "/cadapi/forgedrawings?PackageID={packageid}";
        public const string API_GET_DWG = "/cadapi/forgedrawings/{id}";
        public const string API_PUT_DWG = "/cadapi/forgedrawings/{id}";
        public const string API_POST_DWG = "/cadapi/forgedrawings";
        public const string API_DELETE_DWG = "/cadapi/forgedrawings";
        public const string API_POST_DWG_FILE = "/cadapi/forgedrawings/{id}/upload";
        public const string API_GET_FLOWS = "/cadapi/flows";

        /// <summary>
        /// The two leading line breaks set this text apart from any message it is appended to.
        /// </summary>
        public const string MSG_JOB_PKG = "\n\nTool can not be executed. Have you assigned drawing to Job and Package from RalriNo1?";
    }
}
