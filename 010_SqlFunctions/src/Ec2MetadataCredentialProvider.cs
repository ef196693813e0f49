/*
 * Retrieves temporary AWS credentials from the EC2 instance metadata service and writes them to
 * the script context as a JSON row. Apply first asks for the role name. If that request fails, it
 * reads the instance profile info instead and takes the role name from the last path segment of
 * InstanceProfileArn. It then requests the credentials for that role and parses the JSON answer.
 * Failures of the fallback, of the credentials request and of the JSON checks are all reported as
 * the same code 500 error asking for a configured role.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;

namespace SqlFunctions
{
    internal class Ec2MetadataCredentialProvider : ITextSource
    {
        /// <summary>
        /// Always returns an empty string; the credentials are delivered through Apply.
        /// </summary>
        public string GetText()
        {
            string text = "";
            return text;
        }

        public void Apply(IScriptContext context)
        {
            // One engine serves all requests, and each request is retargeted by setting Url on the
            // shared settings before Send.
            HttpRequestSettings settings = new HttpRequestSettings(context.GetOutputItem());
            HttpRequestEngine engine = new HttpRequestEngine(settings);

            string response;
            try
            {
                settings.Url("http://169.254.169.254/latest/meta-data/iam/security-credentials");
                response = new ChunkHandlerLink().Send(engine, "GET");
            }
            catch (System.Exception)
            {
                string info;
                try
                {
                    settings.Url("http://169.254.169.254/latest/meta-data/iam/info");
                    info = new ChunkHandlerLink().Send(engine, "GET");
                }
                catch (System.Exception)
                {
                    throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                }

                // The info reply is accepted only when it is non-empty and starts with a brace
                // after trimming, that is, when it looks like a JSON object.
                if (!StringUtil.IsNullOrEmpty(info) && info.Trim().StartsWith("{"))
                {
                    TextSession session = new TextSession();
                    session.SetValue(info);
                    session.Rewind();
                    if (session.Contains("/json/InstanceProfileArn"))
                    {
                        response = StringUtil.DecodeJsonValue(session.GetRaw(), true);
                        // Keeps what follows the last slash, so an ARN ending in
                        // instance-profile/MyRole yields MyRole. With no slash, LastIndexOf gives
                        // -1 and the whole value is kept.
                        response = StringUtil2.Substring(response, response.LastIndexOf('/') + 1);
                    }
                    else
                    {
                        throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                    }
                }
                else
                {
                    throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
                }
            }

            try
            {
                // The role name is encoded as a path segment so that characters in it cannot
                // change the request path.
                settings.Url("http://169.254.169.254/latest/meta-data/iam/security-credentials/" + StringUtil.EncodePathSegment(response));
                response = new ChunkHandlerLink().Send(engine, "GET");
            }
            catch (System.Exception)
            {
                throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
            }

            // Any reply that is empty or does not start with a brace is treated as a failure.
            if (!StringUtil.IsNullOrEmpty(response) && response.Trim().StartsWith("{"))
            {
                JsonTreeParser parser = new JsonTreeParser(context);
                parser.SetEmitRepeatAttributes(false);
                parser.SetEmitValues(false);
                // Parsing starts at the /json root, and FlushRow then emits the parsed fields as a
                // row.
                parser.Prepare(new ColumnCollection(), "/json", true);
                parser.ParseText(response);
                parser.FlushRow();
            }
            else
            {
                throw ErrorMessages4.CreateError("500", ErrorMessages4.FormatMessage("Unable to get Amazon EC2 credentials. Please make sure a Role is configured."));
            }
        }
    }
}
