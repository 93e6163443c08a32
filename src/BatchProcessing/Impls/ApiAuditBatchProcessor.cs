/*
 * Queues API usage records and sends them in batches to the licensing service proxy by wrapping a
 * BatchProcessor<ApiUsageDetail> whose action is built here. Each interface method forwards to
 * that inner instance, which decides when to dequeue and passes the list to the action, so the
 * send runs on whichever thread triggers processing.
 */
using LordeVan.MiddleTier.BatchProcessing.BaseClasses;
using LordeVan.MiddleTier.BatchProcessing.Interfaces;
using LordeVan.MiddleTier.NextstopServices.Proxies;
using LordeVan.MiddleTier.NextstopServices.Proxies.Requests;
using System;
using System.CodeDom;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.BatchProcessing.Impls
{
    public class ApiAuditBatchProcessor : IBatchProcessor<ApiUsageDetail>
    {
        protected readonly NextstopServices.Proxies.ILicensingServiceProxy proxy;
        protected readonly IBatchProcessor<ApiUsageDetail> instance;

        /// <summary>
        /// Leaves the batch size to the inner processor, which reads it from app settings.
        /// </summary>
        public ApiAuditBatchProcessor()
        {
            proxy = new NextstopServices.Proxies.LicensingServiceProxy();
            instance = new BatchProcessor<ApiUsageDetail>(GetAction());
        }

        public ApiAuditBatchProcessor(int maxBatchSize)
        {
            proxy = new NextstopServices.Proxies.LicensingServiceProxy();
            instance = new BatchProcessor<ApiUsageDetail>(GetAction(), maxBatchSize);
        }

        public void AddBatchEntry(ApiUsageDetail item)
        {
            instance.AddBatchEntry(item);
        }

        public ApiUsageDetail[] ViewBatchContents()
        {
            return instance.ViewBatchContents();
        }

        public void ProcessBatch()
        {
            instance.ProcessBatch();
        }

        /// <returns>an action to be stored that will call the <see cref="NextstopServices.Proxies.ILicensingServiceProxy.CallApiUsageAuditorBatch(IList{ApiUsageDetail})"/> function synchronously</returns>
        protected System.Action<IList<ApiUsageDetail>> GetAction()
        {
            // The lambda reads proxy when it runs, not when it is built. An empty queue yields an
            // empty list, so nothing is sent, and Wait blocks the triggering caller until the call
            // completes.
            return new System.Action<IList<ApiUsageDetail>>(list =>
            {
                if(list != null && list.Count > 0)
                {
                    proxy.CallApiUsageAuditorBatch(list).Wait();
                }
            });
        }

    }
}
