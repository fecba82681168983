/*
 * Minimal SOAP 1.1 clients over HTTP for three web services. SoapClientBase.Invoke wraps a method
 * name and its named arguments in an envelope, posts it with WebClient, and returns the response
 * element named after the method plus "Result". ReadDataSet turns such an element, holding a
 * schema and data, into a DataSet. Each service class only maps its methods onto these two steps.
 */
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Base dos clientes dos serviços web: envia um envelope SOAP 1.1 por HTTP POST e devolve o
    /// elemento &lt;MetodoResult&gt; da resposta.
    /// </summary>
    public abstract class SoapClientBase
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace tns = "http://tempuri.org/";

        protected SoapClientBase(string url)
        {
            Url = url;
        }

        public string Url { get; set; }

        protected XElement Invoke(string method, params object[] namesAndValues)
        {
            XElement call = new XElement(tns + method);
            // Arguments alternate name and value, so ("key", 5, "service", "x") becomes a key
            // element with 5 followed by a service element with x. The array must therefore have
            // even length.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                call.Add(new XElement(tns + (string)namesAndValues[i], namesAndValues[i + 1]));
            }
            XElement envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", call));

            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // SOAP 1.1 routes the call by this header, which is the namespace plus the method
                // name in double quotes.
                wc.Headers["SOAPAction"] = string.Format("\"{0}{1}\"", tns.NamespaceName, method);
                // UploadString sends a POST. An error status, such as a SOAP fault returned with
                // 500, throws WebException instead of returning.
                string answer = wc.UploadString(Url, envelope.ToString(SaveOptions.DisableFormatting));
                // First throws InvalidOperationException when the response has no element of that
                // name.
                return XDocument.Parse(answer).Descendants(tns + (method + "Result")).First();
            }
        }

        /// <summary>Lê um DataSet escrito com o seu esquema (XmlWriteMode.WriteSchema).</summary>
        protected static DataSet ReadDataSet(XElement result)
        {
            DataSet ds = new DataSet();
            // The result's child elements are wrapped in one NewDataSet root so ReadXml reads a
            // single document. ReadSchema builds the tables from the inline schema before loading
            // the rows.
            using (XmlReader rd = new XElement("NewDataSet", result.Elements()).CreateReader())
            {
                ds.ReadXml(rd, XmlReadMode.ReadSchema);
            }
            return ds;
        }
    }
}

namespace JALRIDORActualizacoes2Comon.wsActualizacoes
{
    public class ActualizacoesSoapClient : SoapClientBase
    {
        public ActualizacoesSoapClient(string url) : base(url)
        {
        }

        public DataTable GetServiceVersions(int key, string service)
        {
            // Tables[0] throws if the returned DataSet holds no table.
            return ReadDataSet(Invoke("GetServiceVersions", "key", key, "service", service)).Tables[0];
        }

        public DataSet ListaAplicacoes2(string LicID, int key)
        {
            return ReadDataSet(Invoke("ListaAplicacoes2", "LicID", LicID, "key", key));
        }
    }
}

namespace JALRIDORActualizacoes2Comon.wsLicencas
{
    public class wsLicencasSoapClient : SoapClientBase
    {
        public wsLicencasSoapClient(string url) : base(url)
        {
        }

        public DataSet Licenca(string LicID, int key)
        {
            return ReadDataSet(Invoke("Licenca", "LicID", LicID, "key", key));
        }
    }
}

namespace JALRIDORActualizacoes2Comon.wsVerbaService
{
    public class VerbaServiceSoapClient : SoapClientBase
    {
        public VerbaServiceSoapClient(string url) : base(url)
        {
        }

        public string GetLic(string LicID)
        {
            // The returned string is the result element's text. An empty element gives an empty
            // string.
            return Invoke("GetLic", "LicID", LicID).Value;
        }
    }
}
