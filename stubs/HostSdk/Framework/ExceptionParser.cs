// Stand-in for the SDK framework's ExceptionParser: reads the server error code from Exception.Data["ErrorCode"].
using System;

namespace Autodesk.DataManagement.Client.Framework.Library
{
    public static class ExceptionParser
    {
        public static string GetErrorCode(Exception ex) => ex?.Data["ErrorCode"] as string;

        public static string GetMessage(Exception ex)
        {
            string code = GetErrorCode(ex);
            return code == null ? ex.Message : ex.Message + " (" + code + ")";
        }
    }
}
