namespace LordeVan.MiddleTier.ActiveReportsWCFService {
    using System.Data;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ActiveReportsWCFService.IActiveReportsWCFService")]
    public interface IActiveReportsWCFService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/GenerateRpxReportPdf", ReplyAction="http://tempuri.org/IActiveReportsWCFService/GenerateRpxReportPdfResponse")]
        byte[] GenerateRpxReportPdf(DataTable table, string rpxDocumentXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/GenerateRpxReportPdf", ReplyAction="http://tempuri.org/IActiveReportsWCFService/GenerateRpxReportPdfResponse")]
        System.Threading.Tasks.Task<byte[]> GenerateRpxReportPdfAsync(DataTable table, string rpxDocumentXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/GenerateInvoiceRpxPdf", ReplyAction="http://tempuri.org/IActiveReportsWCFService/GenerateInvoiceRpxPdfResponse")]
        byte[] GenerateInvoiceRpxPdf(System.Data.DataTable invoiceData, System.Data.DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/GenerateInvoiceRpxPdf", ReplyAction="http://tempuri.org/IActiveReportsWCFService/GenerateInvoiceRpxPdfResponse")]
        System.Threading.Tasks.Task<byte[]> GenerateInvoiceRpxPdfAsync(System.Data.DataTable invoiceData, System.Data.DataTable invoiceFormats, byte[] img1, byte[] img2, byte[] img3);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/RecordsetByteFromDataTable", ReplyAction="http://tempuri.org/IActiveReportsWCFService/RecordsetByteFromDataTableResponse")]
        byte[] RecordsetByteFromDataTable(System.Data.DataTable dt);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActiveReportsWCFService/RecordsetByteFromDataTable", ReplyAction="http://tempuri.org/IActiveReportsWCFService/RecordsetByteFromDataTableResponse")]
        System.Threading.Tasks.Task<byte[]> RecordsetByteFromDataTableAsync(System.Data.DataTable dt);
    }
}
