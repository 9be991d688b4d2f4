// Stand-in for the SDK framework's ExceptionParser: reads what a server error carries in Exception.Data
// ("ErrorCode": string, "Restrictions": List<Restriction>).
using System;
using System.Collections.Generic;

namespace Autodesk.DataManagement.Client.Framework.Library
{
    [Serializable]
    public class Restriction
    {
        public string RestrictionCode { get; set; }
        public List<string> Params { get; set; } = new List<string>();
    }

    public static class ExceptionParser
    {
        public static List<Restriction> GetRestrictions(Exception ex) => ex?.Data["Restrictions"] as List<Restriction>;

        public static string GetErrorCode(Exception ex) => ex?.Data["ErrorCode"] as string;

        public static string GetMessage(Exception ex)
        {
            string code = GetErrorCode(ex);
            return code == null ? ex.Message : ex.Message + " (" + code + ")";
        }
    }
}
