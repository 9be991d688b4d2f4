// Stand-in for the SDK's FilestoreService: file contents: upload, download and copy.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class FilestoreService
    {
        readonly VaultServer _server;
        internal FilestoreService(VaultServer server) { _server = server; }

        public CompressionHeader CompressionHeaderValue { get; set; }
        public FileTransferHeader FileTransferHeaderValue { get; set; }
        public long GetMaximumPartSize() { _server.Check(); return _server.MaximumPartSize; }

        /// <summary>The bytes firstByte..lastByte (inclusive); the transfer header tells their count and whether the file has ended.</summary>
        public System.IO.Stream DownloadFilePart(byte[] downloadTicket, long firstByte, long lastByte, bool allowSync)
        {
            _server.Check();
            byte[] bytes = _server.Content(downloadTicket).Bytes;
            int first = (int)Math.Min(firstByte, bytes.Length), count = (int)Math.Min(lastByte + 1, bytes.Length) - first;
            FileTransferHeaderValue = new FileTransferHeader { Compression = Compression.None, UncompressedSize = count, IsComplete = first + count >= bytes.Length };
            return new System.IO.MemoryStream(bytes, first, count, false);
        }

        /// <summary>Stores the uploaded bytes; returns the upload ticket.</summary>
        public byte[] UploadFilePart(System.IO.Stream filePart)
        {
            _server.Check();
            var bytes = new System.IO.MemoryStream();
            filePart.CopyTo(bytes);
            return _server.StoreContent(new FileContent { Bytes = bytes.ToArray() });
        }

        /// <summary>A copy of the content with the requested component properties (those it has or may create) and BOM written; returns its upload ticket.</summary>
        public byte[] CopyFile(byte[] downloadTicket, string extension, bool allowSync, PropWriteRequests writeRequests, out PropWriteResults writeResults)
        {
            _server.Check();
            FileContent copy = _server.Content(downloadTicket).Copy();
            foreach (PropWriteReq r in writeRequests.Requests.Where(r => r.CanCreate || copy.ComponentProperties.ContainsKey(r.Moniker)))
                copy.ComponentProperties[r.Moniker] = r.Val;
            copy.Bom = writeRequests.Bom ?? copy.Bom;
            writeResults = new PropWriteResults();
            return _server.StoreContent(copy);
        }
    }
}
