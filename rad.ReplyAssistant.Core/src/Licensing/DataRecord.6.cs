/*
 * Posts a query-string body to a remote method over HTTP and unwraps the reply, and exposes
 * flag-backed properties and an encoded form of the record. SendRequest builds the address from
 * TitleText and the method name, sends the options, strips an XML wrapper from longer replies and
 * turns a marked reply into ApiException. IsOptionSet and Product share the Flags field: getters
 * call TryValidate first, and setters require IsConfigured before changing bits.
 * ReadEncryptedValue reads those bits, rewrites Flags only for the length of the encoding, and
 * then restores them. Failures that escape are logged through ExceptionReporter and rethrown.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Runtime.CompilerServices;

namespace Licensing
{
    internal sealed partial class DataRecord 
    {

        /// <summary>
        /// Posts the given options to the configured address and returns the reply text.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public String SendRequest(String achMethodName, String[] achOption, String[] o)
        {
            string requestUri = null;
            HttpWebRequest request = null;
            string RequestString = null;
            byte[] data = null;
            Stream stream = null;
            WebResponse response = null;
            StreamReader reader = null;
            string result = null;
            XmlDocument xmlPart = null;
            try
            {
                // A null or empty TitleText gives no base address, so the call stops before any
                // network work.
                if (TitleText == null || TitleText.Length == 0)
                {
                    throw new InvalidOperationException(StringTable.ReadString(111370));
                }
                requestUri = ArrayChecks.BuildUrl(TitleText, achMethodName);
                // Create the request
                request = (HttpWebRequest)HttpWebRequest.Create(requestUri);
                // The proxy has to be applied before the request stream or response is requested,
                // because either one starts the connection.
                SetProxyForRequest(request);
                request.Method = StringTable.ReadString(111572);
                request.ContentType = StringTable.ReadString(111581);
                RequestString = ArrayChecks.buildQueryString(achOption, o);
                data = System.Text.Encoding.ASCII.GetBytes(RequestString);
                // ContentLength comes from the encoded byte count rather than the string length,
                // and ASCII turns any non-ASCII character into '?'.
                request.ContentLength = data.Length;
                // The body is written only when it is longer than a table threshold; otherwise the
                // request goes out with just its ContentLength set.
                if (data.Length > ConstantTable.GetInt(23035))
                {
                    stream = request.GetRequestStream();
                    stream.Write(data, ConstantTable.GetInt(23039), data.Length);
                    stream.Close();
                }

                // Get the response
                response = request.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                result = reader.ReadToEnd();
                // Replies above a table length are parsed as XML and reduced to the root element's
                // text, and shorter replies are returned as received.
                if (result.Length > ConstantTable.GetInt(23043))
                {
                    try
                    {
                        xmlPart = new XmlDocument();
                        // A null resolver stops DTDs and external entities from being fetched
                        // while the reply is parsed.
                        xmlPart.XmlResolver = null;
                        xmlPart.LoadXml(result);
                        result = xmlPart.DocumentElement.InnerText;
                    }
                    catch
                    {
                        // Any parse failure is replaced by a general exception, so the original
                        // XML error is not passed on.
                        throw new Exception(StringTable.ReadString(111648));
                    }
                }
                // A reply that begins with the marker string becomes an ApiException carrying only
                // the text after the marker.
                if (result.StartsWith(StringTable.ReadString(111681)))
                {
                    throw new ApiException(result.Substring(StringTable.ReadString(111681).Length));
                }
                return result;
            }
            catch (Exception e)
            {
                // Every local is passed to the logger, so the ones still null show how far the
                // call got before it failed, for example a null response after a failed send.
                object[] argument = new object[ConstantTable.GetInt(23047)];
                argument[ConstantTable.GetInt(23051)] = this;
                argument[ConstantTable.GetInt(23055)] = achMethodName;
                argument[ConstantTable.GetInt(23059)] = achOption;
                argument[ConstantTable.GetInt(23063)] = o;
                argument[ConstantTable.GetInt(23067)] = requestUri;
                argument[ConstantTable.GetInt(23071)] = request;
                argument[ConstantTable.GetInt(23075)] = RequestString;
                argument[ConstantTable.GetInt(23079)] = data;
                argument[ConstantTable.GetInt(23083)] = stream;
                argument[ConstantTable.GetInt(23087)] = response;
                argument[ConstantTable.GetInt(23091)] = reader;
                argument[ConstantTable.GetInt(23095)] = result;
                argument[ConstantTable.GetInt(23099)] = xmlPart;
                ExceptionReporter.LogFatalException(e, argument);
                throw;
            }
        }

        public bool IsOptionSet
        {
            get
            {
                try
                {
                    TryValidate();
                    // The masked Flags bits are compared with one constant, the result is turned
                    // into 1 or 0, and that is compared with a third constant.
                    return ((((int)Flags & ConstantTable.GetInt(23103)) == ConstantTable.GetInt(23107)) ? 1 : 0) == ConstantTable.GetInt(23111);
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Both setters refuse any change until the record is configured.
                    if (!IsConfigured)
                    {
                        throw new InvalidOperationException(StringTable.ReadString(109138));
                    }
                    if (value)
                    {
                        // Setting ORs a bit in, and clearing ANDs Flags with a separate table
                        // mask.
                        Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(23115));
                        return;
                    }
                    Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(23119));
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string Product
        {
            get
            {
                try
                {
                    TryValidate();
                    return ProductName;
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportDisposeFailure(e, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    if (!IsConfigured)
                    {
                        throw new InvalidOperationException(StringTable.ReadString(109138));
                    }
                    ProductName = value;
                    if (ProductName != null)
                    {
                        // A non-null name longer than the table threshold sets a bit, while a null
                        // or short name falls through to the clear below, so the bit follows the
                        // current ProductName.
                        if (ProductName.Length > ConstantTable.GetInt(23639))
                        {
                            Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(23643));
                            return;
                        }
                    }
                    Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(23647));
                }
                catch (Exception e)
                {
                    ExceptionReporter.ReportLoadException(e, this, value);
                    throw;
                }
            }
        }

        public string ReadEncryptedValue()
        {
            FlagSet savedFlags = default(FlagSet);
            byte[] buf = null;
            byte[] options = null;
            string str = null;
            try
            {
                TryValidate();
                try
                {
                    // When the flag test fails, ProductName is returned as plain text without any
                    // encoding.
                    if (((int)Flags & ConstantTable.GetInt(23651)) != ConstantTable.GetInt(23655))
                    {
                        return ProductName;
                    }
                    // Saved so the finally block can put the record's flags back whatever happens.
                    savedFlags = Flags;
                    try
                    {
                        if (PayloadBytes != null)
                        {
                            // The bits are cleared and then set only so that the blob carries
                            // changed flags; the record itself gets its old value back afterwards.
                            Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(23659));
                            Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(23663));
                            buf = BuildBlob();
                            // BitConverter gives four bytes in machine byte order, and these
                            // overwrite buf at a table offset.
                            options = BitConverter.GetBytes((int)Flags);
                            options.CopyTo(buf, ConstantTable.GetInt(23667));
                            // The encoder is chosen by the length of KeyBytes.
                            str = BlobHelper.GetLength(KeyBytes) == ConstantTable.GetInt(23671) ? BlobHelper.Encode(buf, PayloadBytes) : BlobHelper.EncodeAlternate(buf, PayloadBytes);
                            return str;
                        }
                    }
                    finally
                    {
                        Flags = savedFlags;
                    }
                }
                catch
                {
                }
                // Reached when PayloadBytes is null or when the empty catch has swallowed an
                // error, so callers get an empty string instead of an exception.
                return string.Empty;
            }
            catch (Exception e)
            {
                // Only failures from TryValidate reach this point, so savedFlags and the buffers
                // are logged at their default or null values.
                ExceptionReporter.ReportSubscriptionFailure(e, this, savedFlags, buf, options, str);
                throw;
            }
        }

    }
}
