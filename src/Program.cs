/*
 * Hosts the REST service over HTTP and replaces WebHttp's routing and body handling.
 * TemplateOperationSelector turns each operation's UriTemplate into a regex at startup, matches
 * each request's method and path against them and stores the captured variables in a message
 * property. JsonDispatchFormatter reads those variables, or the body, into the parameters,
 * attaches a WebOperationContext for the call and serializes the result through JsonBodyWriter.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace RestService
{
    // The start: hosts RestServiceImpl at the base address set in App.config, as IIS did.
    public static class Program
    {
        public static void Main()
        {
            // A missing BaseAddress key makes the Uri constructor throw, so the process stops
            // before any endpoint opens.
            Uri address = new Uri(ConfigurationManager.AppSettings["BaseAddress"]);
            WebServiceHost host = new WebServiceHost(typeof(RestServiceImpl), address);
            WebHttpBinding binding = new WebHttpBinding();
            // Size limits and reader quotas are raised to their maximum so the binding does not
            // reject large uploads or long JSON bodies.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            // The empty relative address puts the endpoint at the base address itself, which is
            // the base path TemplateOperationSelector strips from each request.
            host.AddServiceEndpoint(typeof(IRestServiceImpl), binding, "").Behaviors.Add(new TemplateWebHttpBehavior());
            // PerCall creates a new RestServiceImpl for every request, so its instance fields
            // carry no state from one call to the next.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            host.Open();
            Console.WriteLine("RestService listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    // Mono's WebHttp reads [WebInvoke] only from the contract and cannot match "A={A},B={B}" segments:
    // this behavior matches each request against the operation's own WebInvoke and reads and writes JSON itself.
    public class TemplateWebHttpBehavior : WebHttpBehavior
    {
        protected override WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return new TemplateOperationSelector(endpoint);
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new JsonDispatchFormatter(operationDescription);
        }

        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new JsonDispatchFormatter(operationDescription);
        }
    }

    public class TemplateOperationSelector : WebHttpDispatchOperationSelector
    {
        public const string VariablesProperty = "TemplateVariables";
        /// <summary>
        /// Kept in contract order; SelectOperation returns the first regex that matches, so an
        /// earlier, looser template can shadow a later one.
        /// </summary>
        List<KeyValuePair<OperationDescription, Regex>> templates = new List<KeyValuePair<OperationDescription, Regex>>();
        string basePath;

        public TemplateOperationSelector(ServiceEndpoint endpoint)
        {
            basePath = endpoint.Address.Uri.AbsolutePath.TrimEnd('/');
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                WebInvokeAttribute invoke = operation.Behaviors.Find<WebInvokeAttribute>();
                if (invoke == null)
                {
                    // An operation without a WebInvoke gets no template and can never be selected,
                    // so SerializeReply can rely on finding the attribute.
                    continue;
                }
                string pattern = "";
                // Splitting on a capturing group keeps the {Name} pieces: a template such as
                // Village/SchoolId={SchoolId} yields the escaped literal plus (?<SchoolId>.*?),
                // and the literal text between variables stops each lazy group at its separator.
                foreach (string piece in Regex.Split(invoke.UriTemplate.Trim('/'), @"(\{\w+\})"))
                {
                    pattern += piece.StartsWith("{") ? "(?<" + piece.Trim('{', '}') + ">.*?)" : Regex.Escape(piece);
                }
                // The method prefix lets two operations share a path under different methods; the
                // anchors and optional trailing slash make the whole path match, giving ^GET
                // Village/SchoolId=(?<SchoolId>.*?)/?$ for the example above.
                templates.Add(new KeyValuePair<OperationDescription, Regex>(operation, new Regex("^" + invoke.Method + " " + pattern + "/?$", RegexOptions.IgnoreCase)));
            }
        }

        protected override string SelectOperation(ref Message message, out bool uriMatched)
        {
            HttpRequestMessageProperty request = (HttpRequestMessageProperty)message.Properties[HttpRequestMessageProperty.Name];
            // AbsolutePath excludes the query; with base /RestService a request to
            // /RestService/Village/SchoolId=5 is matched as Village/SchoolId=5.
            string path = message.Headers.To.AbsolutePath.Substring(basePath.Length).TrimStart('/');
            foreach (KeyValuePair<OperationDescription, Regex> template in templates)
            {
                Match match = template.Value.Match(request.Method + " " + path);
                if (match.Success)
                {
                    Dictionary<string, string> variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in template.Value.GetGroupNames())
                    {
                        variables[name] = Uri.UnescapeDataString(match.Groups[name].Value);
                    }
                    message.Properties[VariablesProperty] = variables;
                    uriMatched = true;
                    return template.Key.Name;
                }
            }
            uriMatched = false;
            return "";
        }
    }

    public class JsonDispatchFormatter : IDispatchMessageFormatter
    {
        OperationDescription operation;

        public JsonDispatchFormatter(OperationDescription operation)
        {
            this.operation = operation;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            // Registers a WebOperationContext so the operation can use
            // WebOperationContext.Current; SerializeReply removes it again, so the two calls must
            // stay paired.
            OperationContext.Current.Extensions.Add(new WebOperationContext(OperationContext.Current));
            Dictionary<string, string> variables = (Dictionary<string, string>)message.Properties[TemplateOperationSelector.VariablesProperty];
            MessagePartDescriptionCollection parts = operation.Messages[0].Body.Parts;
            // Parameters are filled by position from the message parts, each part taking its value
            // by name from the template variables when one exists.
            for (int i = 0; i < parts.Count; i++)
            {
                if (variables.ContainsKey(parts[i].Name))
                {
                    parameters[i] = variables[parts[i].Name];
                }
                else if (parts[i].Type == typeof(Stream))
                {
                    // Reflection picks up a Stream property on the message's runtime type; without
                    // one, the body element is read as base64 and wrapped in a MemoryStream.
                    PropertyInfo raw = message.GetType().GetProperty("Stream");
                    parameters[i] = raw != null ? raw.GetValue(message) : new MemoryStream(message.GetReaderAtBodyContents().ReadElementContentAsBase64());
                }
                else
                {
                    // Any other part, including a string with no template variable, is
                    // deserialized as JSON from the body into the part's declared type.
                    parameters[i] = new DataContractJsonSerializer(parts[i].Type).ReadObject(message.GetReaderAtBodyContents());
                }
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            WebOperationContext context = OperationContext.Current.Extensions.Find<WebOperationContext>();
            OperationContext.Current.Extensions.Remove(context);
            WebMessageBodyStyle style = operation.Behaviors.Find<WebInvokeAttribute>().BodyStyle;
            bool wrapped = style == WebMessageBodyStyle.Wrapped || style == WebMessageBodyStyle.WrappedResponse;
            Type type = operation.Messages[1].Body.ReturnValue.Type;
            // In Wrapped or WrappedResponse style the serializer's root name is the operation name
            // plus Result, so GetAllTerm replies {"GetAllTermResult": [...]}; otherwise the result
            // is bare JSON.
            DataContractJsonSerializer serializer = wrapped ? new DataContractJsonSerializer(type, operation.Name + "Result") : new DataContractJsonSerializer(type);
            Message reply = Message.CreateMessage(messageVersion, null, new JsonBodyWriter(serializer, result, wrapped));
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            HttpResponseMessageProperty response = new HttpResponseMessageProperty();
            response.Headers[System.Net.HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            reply.Properties.Add(HttpResponseMessageProperty.Name, response);
            return reply;
        }
    }

    public class JsonBodyWriter : BodyWriter
    {
        DataContractJsonSerializer serializer;
        object result;
        bool wrapped;

        public JsonBodyWriter(DataContractJsonSerializer serializer, object result, bool wrapped) : base(true)
        {
            this.serializer = serializer;
            this.result = result;
            this.wrapped = wrapped;
        }

        // A wrapped reply is the object {"<Operation>Result": result}, as WCF writes it.
        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            if (wrapped)
            {
                // The JSON writer maps an element with type="object" to a JSON object, and the
                // serializer then writes the result inside it as a member named by its root name.
                writer.WriteStartElement("root");
                writer.WriteAttributeString("type", "object");
            }
            serializer.WriteObject(writer, result);
            if (wrapped)
            {
                writer.WriteEndElement();
            }
        }
    }
}
