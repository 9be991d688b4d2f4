/*
 * Implements the job processor services interface by writing every message to the console with a
 * time and a color for each kind of message. The constructor stores the connection and the
 * optional inventorServer object, creates the error list and logs a start line. Both public Log
 * overloads and ReportProgress all pass through the private Log. Error messages are also kept in
 * Errors so a caller can read them after the job has run.
 */
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using System;
using System.Collections.Generic;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class JobProcessorServices : IJobProcessorServices
    {
        /// <summary>
        /// Starts false and is only stored here, for the caller to set and read through AllowRetry.
        /// </summary>
        private bool _allowRetry = false;
        private object _inventorObject;
        private Connection _vltConnection;
        private List<string> _errors;

        public JobProcessorServices(Connection vltCn, object inventorServer = null)
        {
            this.Connection = vltCn;
            this.InventorObject = inventorServer;
            // The list is created before any logging, because the error paths of Log add to it.
            this.Errors = new List<string>();
            Log(msgTypes.DEBUG, Properties.Resources.JobStart + " " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public bool AllowRetry
        {
            get { return _allowRetry; }
            set { _allowRetry = value; }
        }

        public object InventorObject
        {
            get { return _inventorObject; }
            private set { _inventorObject = value; }
        }

        public Connection Connection
        {
            get { return _vltConnection; }
            private set { _vltConnection = value; }
        }

        public List<string> Errors
        {
            get { return _errors; }
            private set { _errors = value; }
        }

        public void Log(Exception ex, string msg)
        {
            Errors.Add(msg + ": " + ex.Message);
            Log(msgTypes.ERROR, msg + ": " + ex.Message);
        }

        public void Log(string msg, Autodesk.Connectivity.JobProcessor.Extensibility.MessageType msgType)
        {
            msgTypes logType = msgTypes.DEBUG;
            // Warnings are shown as CM, and errors are shown as ERROR and also added to Errors;
            // every other kind falls back to DEBUG.
            switch (msgType)
            {
                case Autodesk.Connectivity.JobProcessor.Extensibility.MessageType.eWarning:
                    logType = msgTypes.CM;
                    break;
                case Autodesk.Connectivity.JobProcessor.Extensibility.MessageType.eError:
                    Errors.Add(msg);
                    logType = msgTypes.ERROR;
                    break;
                default:
                    break;
            }

            Log(logType, msg);
        }

        public void ReportProgress(int percentComplete)
        {
            Log(msgTypes.JobProgress, $"{Properties.Resources.JobProgress} {percentComplete}%");
        }

        /// <summary>
        /// Picks a foreground color for each kind on a dark gray background, then writes the time,
        /// the kind and the message on one line.
        /// </summary>
        void Log(msgTypes msgType, string msg)
        {
            Console.ResetColor();
            Console.BackgroundColor = ConsoleColor.DarkGray;

            switch (msgType)
            {
                case msgTypes.ERROR:
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    break;
                case msgTypes.CM:
                    Console.ForegroundColor = ConsoleColor.White;
                    break;
                case msgTypes.DEBUG:
                    Console.ForegroundColor = ConsoleColor.Green;
                    break;
                default:
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    break;
            }

            Console.Write(System.DateTime.Now.ToString("HH:mm:ss"));
            // The kind is padded to nine characters so the columns line up, so "ERROR" gets four
            // trailing spaces; JobProgress is eleven characters long and is written whole.
            Console.WriteLine(" | {0} | {1}", msgType.ToString().PadRight(9), msg);
            // Resets the colors so console output written after this call is not tinted.
            Console.ResetColor();
        }

        enum msgTypes
        {
            DEBUG, CM, ERROR, JobProgress
        }
    }
}
