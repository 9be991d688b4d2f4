// Stand-in for the SDK's ReplicationService: workgroups.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ReplicationService
    {
        readonly VaultServer _server;
        internal ReplicationService(VaultServer server) { _server = server; }

        public Wkgrp GetLocalWorkgroup() { _server.Check(); return _server.Workgroup ?? throw VaultServer.Error("The server has no local workgroup."); }
    }
}
