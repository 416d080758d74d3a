// Stand-in for the shunt sizing web service (SOAP 1.1, operation GetShunt), not the real
// service: it listens on 127.0.0.1 and sizes a unit plainly from the request it gets. The
// connection size is the smallest whose pipe carries the secondary flow at the highest water
// velocity; the valve's kvs is the next in the standard series above the kv that passes the
// primary flow at the primary pressure drop.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SizingService
{
    public sealed class ShuntSizingService : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ws = "http://www.belrenia.se/v1.0/belreNiaws";
        private static readonly double[] KvsSeries = { 0.25, 0.4, 0.63, 1.0, 1.6, 2.5, 4.0, 6.3, 10, 16, 25, 40, 63, 100 };
        private readonly HttpListener listener = new HttpListener();

        public ShuntSizingService()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            Url = "http://127.0.0.1:" + port + "/Service.asmx";
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                XElement request = XDocument.Load(context.Request.InputStream).Descendants(Ws + "GetShuntRequest").Single();
                byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body", new XElement(Ws + "GetShuntResponse", GetShunt(request))))).ToString());
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static XElement GetShunt(XElement request)
        {
            double Value(string name) => double.Parse(request.Element(Ws + name).Value, CultureInfo.InvariantCulture);
            double primaryFlow = Value("PrimartFlode") / 1000, secondaryFlow = Value("SekundartFlode") / 1000;
            double primaryPressureDrop = Value("PrimartTryckfall"), velocity = Value("MaxVattenhastighet");
            if (primaryFlow <= 0 || secondaryFlow <= 0 || velocity <= 0)
            {
                return Result(1, "The flows and the highest water velocity must be above zero.");
            }

            bool easy = request.Element(Ws + "Shunt").Value == "0";
            int[] sizes = easy ? new[] { 25, 32, 50 } : new[] { 25, 40, 65 };
            int size = sizes.FirstOrDefault(dn => Math.PI / 4 * Math.Pow(dn / 1000.0, 2) * velocity >= secondaryFlow);
            if (size == 0)
            {
                return Result(2, "No unit carries this flow.");
            }

            // kv = Q [m3/h] / sqrt(dp [bar]); a pressure drop in kPa is 100 (Q / kv)^2.
            double flow_m3h = primaryFlow * 3600;
            double kvsMin = primaryPressureDrop > 0 ? flow_m3h / Math.Sqrt(primaryPressureDrop / 1e5) : KvsSeries[0];
            double kvs = KvsSeries.FirstOrDefault(k => k >= kvsMin);
            if (kvs == 0)
            {
                return Result(2, "No valve passes this flow.");
            }
            double valvePressureDrop_kPa = 100 * Math.Pow(flow_m3h / kvs, 2);
            string geometry = easy ? "EASY_DN" + size : "VARISHUNT_" + (size < 65 ? "VFG" : "VFF") + "_DN" + size;

            return Result(0, "OK",
                new XElement(Ws + "SiemensKod", geometry + "-KVS" + Text(kvs)),
                new XElement(Ws + "Varden", new XElement(Ws + "dP_prim", Text(valvePressureDrop_kPa))),
                new XElement(Ws + "Komponenter", new XElement(Ws + "SVKvs", Text(kvs))),
                new XElement(Ws + "CADgeometry_key", geometry),
                new XElement(Ws + "pos", 0),
                new XElement(Ws + "kvs_min", Text(kvsMin)),
                new XElement(Ws + "product_info",
                    new XElement(Ws + "row", new XAttribute("Item", "DN"), new XAttribute("Value", size)),
                    new XElement(Ws + "row", new XAttribute("Item", "Kvs"), new XAttribute("Value", Text(kvs)))),
                new XElement(Ws + "dp_min", Text(valvePressureDrop_kPa)),
                new XElement(Ws + "dp_max", Text(Math.Max(valvePressureDrop_kPa, primaryPressureDrop / 1000))));
        }

        private static string Text(double value) => Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);

        private static XElement Result(int code, string message, params XElement[] result) =>
            new XElement(Ws + "GetShuntResult", new XElement(Ws + "Code", code), new XElement(Ws + "Message", message),
                result.Length > 0 ? new XElement(Ws + "Result", result) : null);

        public void Dispose() => listener.Close();
    }
}
