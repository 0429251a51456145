/*
 * Exposed through MEF as the IRenderService. It wraps each mesh provider in a DrawingServer and
 * registers it with Revit's DirectContext3D multi-server service. The server is then added to the
 * active set so Revit calls it. UnregisterProviders removes registered servers, filtered by group
 * guid and document.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using System.ComponentModel.Composition;

namespace pelriVio.Revit.Framework.RenderService;

[Export(typeof(IRenderService))]
internal class RenderServiceDirectContext3D : IRenderService
{
    /// <summary>
    /// Invalid arguments throw; otherwise the method returns true.
    /// </summary>
    bool IRenderService.AddMeshProvider(Document doc, System.Guid guid, IMeshProvider meshProvider)
    {
        if (doc is null)
            throw new ArgumentNullException(nameof(doc));
        if (!doc.IsValidObject)
            throw new ArgumentException("invalid document", nameof(doc));
        if (meshProvider is null)
            throw new ArgumentNullException(nameof(meshProvider));

        // We can use the service registry to access the service.
        ExternalService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);

        var server = new DrawingServer(doc, meshProvider)
        {
            GroupGuid = guid
        };

        service.AddServer(server);

        // We then add the server id to the active ids list.

        MultiServerService msvr = service as MultiServerService;
        // SetActiveServers replaces the whole active list, so the current ids are read first and
        // the new one is appended.
        IList<Guid> activeIds = msvr.GetActiveServerIds();
        activeIds.Add(server.ServerGuid);
        msvr.SetActiveServers(activeIds);
        return true;
    }

    void IRenderService.UnregisterProviders(Document document, Guid guid)
    {
        try
        {
            // This method unregisters our drawing servers.
            ExternalServiceId externalServerId = ExternalServices.BuiltInExternalServices.DirectContext3DService;

            // Get the service using the standard registry.
            if (ExternalServiceRegistry.GetService(externalServerId) is not MultiServerService service)
                return;

            foreach (var id in service.GetRegisteredServerIds())
            {
                var server = service.GetServer(id) as DrawingServer;

                // Guid.Empty matches every group; with a real guid, servers that are not
                // DrawingServer instances (null here) are skipped.
                if (guid != Guid.Empty && server?.GroupGuid != guid)
                    continue;

                // A null document matches all documents, so a null document with Guid.Empty
                // removes every registered server, including ones not created here.
                if (document is not null && !document.Equals(server?.Document))
                    continue;

                service.RemoveServer(id);
            }
        }
        catch (Exception ex)
        {
        }
    }
}
