/*
 * A SOAP client for one remote operation, LogReport, which sends a DataSet to the service. The
 * constructor picks the endpoint once. The call then runs either synchronously through LogReport
 * or asynchronously as a BeginLogReport/EndLogReport pair, where each Begin needs its matching End
 * to finish the call.
 */
namespace Logic.WebReference {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Data; 

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetricsServiceSoap", Namespace="http://tempuri.org/")]
    public class MetricsService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public MetricsService() {
            // An app setting under this key overrides the endpoint, and the built-in address below
            // applies only when the key is missing.
            string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Logic.WebReference.MetricsService"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://203.0.113.10/MTLogger.asmx";
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LogReport", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void LogReport(System.Data.DataSet dataSet) {
            this.Invoke("LogReport", new object[] {
                        dataSet});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLogReport(System.Data.DataSet dataSet, System.AsyncCallback callback, object asyncState) {
            // Returns at once; callback and asyncState pass through unchanged to the completion,
            // and the IAsyncResult must later be handed to EndLogReport.
            return this.BeginInvoke("LogReport", new object[] {
                        dataSet}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndLogReport(System.IAsyncResult asyncResult) {
            // Blocks until the call started by BeginLogReport completes, and rethrows any failure
            // the service returned.
            this.EndInvoke(asyncResult);
        }
    }
}
