// Stand-in for the SDK's FilestoreService: file contents: upload, download and copy.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class FilestoreService
    {
        readonly VaultServer _server;
        internal FilestoreService(VaultServer server) { _server = server; }

        public CompressionHeader CompressionHeaderValue { get; set; }
        public FileTransferHeader FileTransferHeaderValue { get; set; }
        public long GetMaximumPartSize() => throw VaultServer.Later("files");
        public System.IO.Stream DownloadFilePart(byte[] downloadTicket, long firstByte, long lastByte, bool allowSync) => throw VaultServer.Later("files");
        public byte[] UploadFilePart(System.IO.Stream filePart) => throw VaultServer.Later("files");
        public byte[] CopyFile(byte[] downloadTicket, string extension, bool allowSync, PropWriteRequests writeRequests, out PropWriteResults writeResults) => throw VaultServer.Later("files");
    }
}
