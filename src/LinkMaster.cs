/*
 * Builds links and shortcut contents that point to one Vault file, item or change order. The
 * constructor reads the server part of the document service URL and works out the object type and
 * ID for the entity's class. An unsupported class throws there, so no link property is ever
 * reached for it. The link properties then join these values into thin client URLs, a GetFile.aspx
 * URL or shortcut text. They read the connection again on each get, so each call builds a fresh
 * string.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using System;
using System.Text;
using System.Web;
using Ixsato.EVVETIA.Common4VLT.Properties;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Crée un lien vers un fichier / article / ECO dans Vault Pro
    /// </summary>
    public class LinkMaster
    {
        private Connection _vltCn;
        private IEntity _vltEnt;
        /// <summary>
        /// Holds the scheme and server with a trailing slash, so paths can be appended directly.
        /// </summary>
        private string _webServiceURL = string.Empty;
        /// <summary>
        /// Stays -1 only until the constructor runs; every instance that gets built holds 0 for a
        /// file, 1 for an item or 2 for a change order.
        /// </summary>
        private int _entityTypeCode = -1;
        private readonly string _tcLinkVersion;
        private readonly string _webLinkDwfFileView;

        private Connection VltCn { get => _vltCn; set => _vltCn = value; }

        public IEntity VltEnt { get => _vltEnt; private set => _vltEnt = value; }
        private string WebServiceURL { get => _webServiceURL; set => _webServiceURL = value; }
        internal int EntityTypeCode { get => _entityTypeCode; private set => _entityTypeCode = value; }

        /// <summary>
        /// Create a link in the active Vault view
        /// </summary>
        public LinkMaster(Connection vltCn, IEntity vltEntity)
        {
            VltCn = vltCn;
            VltEnt = vltEntity;

            var urlParts = VltCn.WebServiceManager.DocumentService.Url.Split('/');
            WebServiceURL = string.Join("/", urlParts, 0, 3) + "/";

            // Part two of the split is the host, with its port if the URL has one.
            VeLinkServer = urlParts[2];
            VeLinkVault = VltCn.Vault;
            // A default that every supported case below sets again.
            VeLinkObjectID = VltEnt.EntityName;

            switch (Enums.ParseClassId(vltEntity.EntityClass.ServerId))
            {
                case Enums.ClassIds.FILE:
                    EntityTypeCode = 0;
                    VeLinkObjectType = "OBJECT_TYPE_FILE";
                    // A file is identified by its vault path: the full name of the first folder
                    // returned for its master id, a slash, then the file name.
                    VeLinkObjectID = VltCn.WebServiceManager.DocumentService.GetFoldersByFileMasterId(VltEnt.EntityMasterId)[0].FullName + "/" + VltEnt.EntityName;
                    break;
                case Enums.ClassIds.ITEM:
                    EntityTypeCode = 1;
                    VeLinkObjectType = "OBJECT_TYPE_ITEM";
                    VeLinkObjectID = VltEnt.EntityName;
                    break;
                case Enums.ClassIds.CO:
                    EntityTypeCode = 2;
                    VeLinkObjectType = "OBJECT_TYPE_CO";
                    VeLinkObjectID = VltEnt.EntityName;
                    break;
                default:
                    // Any other entity class stops construction here.
                    throw new Exception(Resources.UnsupportedEntityType + VltEnt.EntityClass.ServerId + ").");
            }
        }

        /// <summary>
        /// TC command for data management object
        /// </summary>
        public string TcLinkMaster
        {
            get
            {
                // Uri.Host carries no port, so a port in the information service URL does not
                // appear in the link.
                var uri = new Uri(VltCn.WebServiceManager.InformationService.Url);

                var final = uri.Scheme + "://" + uri.Host + "/AutodeskTC/" + VltCn.Vault + "/";

                // The class is parsed again on every get, and each of the three classes picks its
                // own folder fragment.
                switch (Enums.ParseClassId(VltEnt.EntityClass.ServerId))
                {
                    case Enums.ClassIds.FILE:
                        final += "default.aspx#currentfolder=file/";
                        break;
                    case Enums.ClassIds.ITEM:
                        final += "default.aspx#currentfolder=item/";
                        break;
                    case Enums.ClassIds.CO:
                        final += "default.aspx#currentfolder=co/";
                        break;
                    default:
                        throw new Exception(Resources.UnsupportedEntityType + ": " + VltEnt.EntityClass.ServerId);
                }

                // Appends the master id, so the link targets the entity as a whole and not one
                // version.
                final += VltEnt.EntityMasterId;

                return final;
            }
        }

        /// <summary>
        /// As the name isn't explicit enough, search a string into objects
        /// </summary>
        [Obsolete("Untested/unsupported under Vault 2026")]
        public string TcSearchResult
        {
            get
            {
                var uri = new Uri(VltCn.WebServiceManager.InformationService.Url);

                // EntityName is escaped for the URI fragment, and r= carries EntityTypeCode to pick the
                // entity type.
                return uri.Scheme + "://" + uri.Host + "/AutodeskTC/" + VltCn.Vault + "/default.aspx#searchable=true&pg=1&cd=false&c=" + Uri.EscapeDataString(VltEnt.EntityName) + "&r=" + EntityTypeCode;
            }
        }


        /// <summary>
        /// http link to the master visual engine
        /// </summary>
        public string VeLinkAsHttp
        {
            get
            {
                // Only the object ID is URL-encoded, and the vault name and type go in as they
                // are; WebServiceURL already ends with a slash, so the path follows it directly.
                return string.Format(
                "{0}ExportToVault/GetFile.aspx?vaultName={1}&file={2}&type={3}",
                WebServiceURL,
                VeLinkVault,
                HttpUtility.UrlEncode(VeLinkObjectID),
                VeLinkObjectType
                );
            }
        }

        #region VEinfo

        /// <summary>
        /// url of the server you want to masterview (and link to)
        /// </summary>
        public string VeLinkServer { get; private set; }

        /// <summary>
        /// Vault name (if you want it to work for multiple vaults)
        /// </summary>
        public string VeLinkVault { get; private set; }

        /// <summary>
        /// type of entity : file/ite/eco.
        /// </summary>
        public string VeLinkObjectType { get; private set; }

        /// <summary>
        /// path of the file inside the vault, assembly number, change order name etc
        /// </summary>
        public string VeLinkObjectID { get; private set; }

        /// <summary>
        /// Content of a file integrating a vault explorer link
        /// </summary>
        public string VeLinkAcrContents
        {
            get
            {
                // Passes the values the constructor stored, so the text matches the entity given
                // at construction.
                return GetAcrContents(VeLinkServer, VeLinkVault, VeLinkObjectType, VeLinkObjectID);
            }
        }

        /// <summary>
        /// Static, so shortcut text can also be built from values that do not come from an entity.
        /// </summary>
        public static string GetAcrContents(string vltServer, string vaultName, string objectType, string objectID)
        {
            string ret = string.Empty;

            // Returns an empty string when the object type is null, empty or whitespace; otherwise
            // it builds a [VaultExplorer] section with one key=value pair per line.
            if (!string.IsNullOrWhiteSpace(objectType))
            {
                var ACR = new StringBuilder("[VaultExplorer]" + Environment.NewLine);
                // These fixed settings are written unchanged; only the server, vault, reference
                // type and reference string come from the arguments.
                ACR.AppendFormat("UseGroupCode=1" + Environment.NewLine + "ConnectionType=2" + Environment.NewLine + "Provider=1" + Environment.NewLine);
                ACR.AppendFormat("ServerName={0}" + Environment.NewLine, vltServer);
                ACR.AppendFormat("VaultName={0}" + Environment.NewLine, vaultName);
                ACR.AppendFormat("EnforcePasswordChange=0" + Environment.NewLine);
                ACR.AppendFormat("RefType={0}" + Environment.NewLine, objectType);
                ACR.AppendFormat("RefString={0}" + Environment.NewLine, objectID);
                ACR.AppendFormat("UseGuid=0" + Environment.NewLine);
                ACR.AppendFormat("Scope=1" + Environment.NewLine);
                ACR.AppendFormat("SetLookIn=1" + Environment.NewLine);
                ACR.AppendFormat("SetFileDialogFilter=1" + Environment.NewLine);

                ret = ACR.ToString();
            }

            return ret;
        }

        #endregion
        #region Obsolete
        /// <summary>
        /// Marked obsolete as an error, so any code that uses this property fails to compile.
        /// </summary>
        [Obsolete("Discontinued in Vault 2022, use TcLink", true)]
        public string TcLinkVersion
        {
            get
            {
                return _tcLinkVersion;
            }
        }

        /// <summary>
        /// Marked obsolete as an error as well, so any reference to it fails at compile time.
        /// </summary>
        [Obsolete("Discontinued in Vault 2022", true)]
        public string WebLinkDwfFileView
        {
            get
            {
                return _webLinkDwfFileView;
            }
        }
        #endregion
    }
}
