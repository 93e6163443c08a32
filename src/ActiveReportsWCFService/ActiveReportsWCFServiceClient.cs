namespace LordeVan.MiddleTier.ActiveReportsWCFService
{
    using System.Data;
    using System.ServiceModel;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActiveReportsWCFServiceClient : System.ServiceModel.ClientBase<IActiveReportsWCFService>, IActiveReportsWCFService {
        
        public ActiveReportsWCFServiceClient() {
        }
        
        public ActiveReportsWCFServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ActiveReportsWCFServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ActiveReportsWCFServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ActiveReportsWCFServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public byte[] GenerateRpxReportPdf(System.Data.DataTable table, string rpxDocumentXml) {
            return base.Channel.GenerateRpxReportPdf(table, rpxDocumentXml);
        }
        
        public System.Threading.Tasks.Task<byte[]> GenerateRpxReportPdfAsync(System.Data.DataTable table, string rpxDocumentXml) {
            return base.Channel.GenerateRpxReportPdfAsync(table, rpxDocumentXml);
        }
        
        public byte[] GenerateInvoiceRpxPdf(System.Data.DataTable invoiceData, System.Data.DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3) {
            return base.Channel.GenerateInvoiceRpxPdf(invoiceData, invoiceFormats, img1, img2, img3);
        }
        
        public System.Threading.Tasks.Task<byte[]> GenerateInvoiceRpxPdfAsync(System.Data.DataTable invoiceData, System.Data.DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3) {
            return base.Channel.GenerateInvoiceRpxPdfAsync(invoiceData, invoiceFormats, img1, img2, img3);
        }
        
        public byte[] RecordsetByteFromDataTable(System.Data.DataTable dt) {
            return base.Channel.RecordsetByteFromDataTable(dt);
        }
        
        public System.Threading.Tasks.Task<byte[]> RecordsetByteFromDataTableAsync(System.Data.DataTable dt) {
            return base.Channel.RecordsetByteFromDataTableAsync(dt);
        }
    }
}
