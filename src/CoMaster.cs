/*
 * Finds or creates Vault change orders through one connection and gets an editable copy of them.
 * The default workflow, its default routing and the workflow info of every active workflow are
 * each fetched from the ChangeOrderService on first use and then cached in fields for the life of
 * the instance, so a new instance is needed to see server-side changes. EditableCoAvailable is the
 * main path: it reuses an existing unlocked change order, or works out a number and adds a new one
 * on a routing, then retries EditChangeOrder for up to 60 seconds. Errors inside it are caught and
 * reported through its bool result and msg instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class CoMaster
    {
        #region Fields
        /// <summary>
        /// Filled on the first read of DefaultRouting; if the server has no default routing the
        /// field stays null and every later read queries again.
        /// </summary>
        private Routing _defaultRouting;
        /// <summary>
        /// Maps workflow id to its WorkflowInfo; built once by AllLcStatesAndActivities and never
        /// refreshed.
        /// </summary>
        private Dictionary<long, WorkflowInfo> _allLcStatesActivities;
        /// <summary>
        /// Filled on the first read of DefaultWorkflow.
        /// </summary>
        private Workflow _defaultWorkflow;
        #endregion Fields


        #region Constructors
        /// <summary>
        /// Only stores the connection; no server call happens until a property or method is used.
        /// </summary>
        public CoMaster(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vaultConnection)
        {
            Connection = vaultConnection;
        }

        #endregion Constructors


        #region Properties
        private Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection Connection { get; set; }
        /// <summary>Gets the routing of the default workflow that has the default field checked, or null if there is none</summary>
        public Routing DefaultRouting
        {
            get
            {
                // Reading DefaultWorkflow first resolves (and caches) the default workflow; of its
                // routings, the first one flagged IsDflt is kept.
                if (_defaultRouting == null) { _defaultRouting = Connection.WebServiceManager.ChangeOrderService.GetRoutingsByWorkflowId(DefaultWorkflow.Id).Where(e => e.IsDflt).FirstOrDefault(); }
                return _defaultRouting;
            }
        }
        #endregion Properties


        #region Methods
        /// <summary>
        /// Any exception from the lookup is swallowed, so a server error and a missing change order
        /// both give false with co left null.
        /// </summary>
        public bool CoExists(string coNumber, out ChangeOrder co)
        {
            co = null;
            try { co = Connection.WebServiceManager.ChangeOrderService.GetChangeOrderByNumber(coNumber); } catch { }
            return co != null;
        }

        /// <summary>
        /// Same check, discarding the found change order.
        /// </summary>
        public bool CoExists(string coNumber)
        {
            ChangeOrder co = null;
            return CoExists(coNumber, out co);
        }

        /// <summary>
        /// Returns true only when editableCo is set; coCreated is true only when a change order was
        /// added here; msg keeps the _Created text on success; a negative routingId (the default
        /// -1) means the default routing.
        /// </summary>
        public bool EditableCoAvailable(string coNumber, out ChangeOrder editableCo, out bool coCreated, out string msg, long routingId = -1)
        {
            bool succeeded = true;
            editableCo = null;
            coCreated = false;
            msg = Resources._Created;
            string action = Resources.NoActionYet;
            try
            {
                ChangeOrder co = null;
                // A blank number skips the lookup entirely and leads to creating a new change
                // order.
                if (!String.IsNullOrWhiteSpace(coNumber) && CoExists(coNumber, out co))
                {
                    action = string.Format(Resources.TakingChangeOrderWithNumber0, co.Num);
                    // A locked change order aborts the whole method: the outer catch sets false
                    // and builds msg from the current action text.
                    if (co.Locked) { throw new Exception(string.Format(Resources.TheChangeOrder0IsLockedByAnotherUser, coNumber)); }
                }
                else
                {
                    // No CO, create one:
                    // Get CO Number:
                    if (String.IsNullOrWhiteSpace(coNumber))
                    {
                        // The number is generated from the first default numbering scheme for the
                        // change order class.
                        action = Resources.TakingTheNumberFromTheDefaultNumberingScheme;
                        // If no CO-Number is provided, use default numbering scheme:                        
                        NumSchm defaultCoNumSchm = Connection.WebServiceManager.NumberingService.GetNumberingSchemes(Enums.ClassIds.CO.ToString(), NumSchmType.Default).FirstOrDefault();
                        coNumber = Connection.WebServiceManager.ChangeOrderService.GetChangeOrderNumberBySchemeId(defaultCoNumSchm.SchmID);
                    } else
                    {
                        // Check whether the CO-Number is the name of an activated numbering scheme:                        
                        NumSchm numSchm = Connection.WebServiceManager.NumberingService.GetNumberingSchemes(Enums.ClassIds.CO.ToString(), NumSchmType.Activated).Where(e => e.Name.Equals(coNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        // The given text is compared case-insensitively with activated scheme
                        // names; for example "eco" matching a scheme named "ECO" is replaced by
                        // that scheme's next number, while text matching no scheme is used as the
                        // new number as it stands.
                        if (numSchm != null)
                        {
                            coNumber = Connection.WebServiceManager.ChangeOrderService.GetChangeOrderNumberBySchemeId(numSchm.SchmID);
                        }
                    }
                    // Create a CO:
                    action = Resources.CreatingANewChangeOrder;
                    // Reading DefaultRouting here may trigger its two server calls the first time.
                    if (routingId < 0) { routingId = DefaultRouting.Id; }
                    // Title and description are both set to the _Created text; the remaining
                    // optional arguments are passed as null.
                    co = Connection.WebServiceManager.ChangeOrderService.AddChangeOrder(
                                routingId,
                                coNumber,
                                Resources._Created, // coTitle
                                Resources._Created, // coDesc
                                DateTime.Now,
                                null, null, null, null, null, null, null);
                    coCreated = true;
                }



                // Make the CO editable
                action = string.Format(Resources.GettingAnEditableVersionOfThe0ChangeOrder, co.Num);

                // Holds the last server error so the timeout message can show why editing kept
                // failing.
                string exceptionMessage = Resources.NotSpecified;
                int timeoutSeconds = 60;
                DateTime dt = DateTime.Now;
                // Each failed attempt records its error and waits one second, so about 60 attempts
                // are made; the first success breaks out with editableCo set.
                while ((DateTime.Now - dt).TotalSeconds < timeoutSeconds)
                {
                    try
                    {
                        editableCo = Connection.WebServiceManager.ChangeOrderService.EditChangeOrder(co.Id);
                        break;
                    }
                    catch (Exception ex) { exceptionMessage = Autodesk.DataManagement.Client.Framework.Library.ExceptionParser.GetMessage(ex); }
                    System.Threading.Thread.Sleep(1000);
                }
                // Still null only if every attempt inside the time window failed.
                if (editableCo == null)
                {
                    succeeded = false;
                    msg = string.Format(Resources.CoMaster_TimeoutExpiredCouldGetEditableCo, timeoutSeconds, co.Num, exceptionMessage);
                }
            }
            catch (Exception ex) { succeeded = false; msg = Common4VLT.AdminMaster.GetExceptionMessage(ex, action, MethodBase.GetCurrentMethod()); }
            return succeeded;
        }

        /// <summary>
        /// On first read, loads all active workflows and asks for the WorkflowInfo of each, one
        /// server call per workflow; Add throws if the same workflow id were returned twice.
        /// </summary>
        public Dictionary<long, WorkflowInfo> AllLcStatesAndActivities
        {
            get
            {
                if (_allLcStatesActivities == null)
                {
                    _allLcStatesActivities = new Dictionary<long, WorkflowInfo>();
                    foreach (Workflow workflow in Connection.WebServiceManager.ChangeOrderService.GetAllActiveWorkflows())
                    {
                        _allLcStatesActivities.Add(workflow.Id, Connection.WebServiceManager.ChangeOrderService.GetWorkflowInfo(workflow.Id));
                    }
                }
                return _allLcStatesActivities;
            }
        }

        public Workflow DefaultWorkflow
        {
            get
            {
                // Cached after the first server call; later reads reuse it.
                if (_defaultWorkflow == null) { _defaultWorkflow = Connection.WebServiceManager.ChangeOrderService.GetDefaultWorkflow(); }
                return _defaultWorkflow;
            }
        }
        #endregion Methods
    }
}
