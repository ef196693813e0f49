/*
 * Requests temporary credentials from the AWS STS GetSessionToken action and writes the
 * Credentials element of the XML reply to the script context. Apply reads the region, duration,
 * MFA and key settings from the context and resolves the region to a region code. It then builds
 * the query URL, signs a GET request with SigV4Signer and parses the response.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace SqlFunctions
{
    internal class StsSessionTokenProvider : ITextSource
    {

        public string GetText()
        {
            string text = "";
            return text;
        }

        public void Apply(IScriptContext context)
        {
            HttpRequestSettings settings = new HttpRequestSettings(context.GetOutputItem());
            HttpRequestEngine engine = new HttpRequestEngine(settings);
            // Retry rules are filled with the STS error message and error code paths before they
            // are loaded into the settings.
            IValueNode retryRules = context.CreateItem();
            StringUtil.ApplyErrorPaths(retryRules, StsErrorPaths.ErrorMessagePaths, StsErrorPaths.ErrorCodePaths);
            settings.LoadRetryRules(retryRules);

            // A region code such as us-east-1 maps to a name here and is then kept as given. A
            // name such as tokyo maps to nothing, so ToAwsRegionCode turns it into ap-northeast-1,
            // and an unknown value fails there with the 400 unknown-region error.
            string region = SigV4Signer.ToRegionName(context.GetItemText("Region"));
            if (StringUtil.IsNullOrEmpty(region))
            {
                region = SigV4Signer.ToAwsRegionCode(context.GetItemText("Region"));
            }
            else
            {
                region = context.GetItemText("Region");
            }

            // DurationSeconds defaults to 3600 when Duration is empty. SerialNumber and TokenCode
            // are added only when MfaSerial and MfaToken are set.
            string url = "https://sts." + SigV4Signer.BuildEndpointHost(region)
                        + "/?Action=GetSessionToken&DurationSeconds="
                        + (!StringUtil.IsNullOrEmpty(context.GetItemText("Duration")) ? StringUtil.UrlEncode(context.GetItemText("Duration")) : "" + 3600)
                        + (!StringUtil.IsNullOrEmpty(context.GetItemText("MfaSerial")) ? "&SerialNumber=" + StringUtil.UriEscape(context.GetItemText("MfaSerial"), true) : "")
                        + (!StringUtil.IsNullOrEmpty(context.GetItemText("MfaToken")) ? "&TokenCode=" + StringUtil.UriEscape(context.GetItemText("MfaToken"), true) : "")
                        + "&Version=2011-06-15";
            FlexibleDateTime now = FlexibleDateTime.UtcNow();
            // x-amz-date is added to the extra parameters before signing, so it is among the
            // signed headers and carries the same instant as the signature.
            settings.SetExtraParam("x-amz-date", now.Format("yyyyMMdd'T'HHmmss'Z'"));

            // The payload is empty because the request is a GET that carries everything in the
            // query string.
            string authorization = SigV4Signer.BuildAuthorizationHeader("sts", context.GetItemText("AccessKey"), context.GetItemText("SecretKey"), now, region, "GET", url, "", settings.ExtraParams());
            settings.AuthenticationType(authorization);
            settings.Url(url);

            string response = new ChunkHandlerLink().Send(engine, "GET");

            MirorelXmlBase parser = new MirorelXmlBase(context);
            parser.SetEmitRepeatNames(false);
            parser.SetReturnValues(false);
            // Only the Credentials element under GetSessionTokenResult is parsed, and
            // FlushCurrentRecord then emits it to the context.
            parser.InitializeWithPath(new ColumnCollection(), "/GetSessionTokenResponse/GetSessionTokenResult/Credentials", true);
            parser.ParseText(response);
            parser.FlushCurrentRecord();

        }
    }
}
