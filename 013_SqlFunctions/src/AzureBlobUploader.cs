/*
 * Uploads one local file to an Azure blob as a single block, using three REST calls. PutBlock
 * sends the bytes, PutBlockList commits the block, and SetBlobMetadata writes the blob metadata.
 * The constructor runs Initialize, which takes the SAS token, the endpoint and the master key from
 * the StageInfo. PutBlock must run first, because it sets localFile, digest and, when encrypting,
 * contentKey and encryptedKey; the two later calls read these through the digest header and
 * BuildEncryptionData. Upload rethrows every failure as one DetailedException.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {

    internal sealed class AzureBlobUploader
    {
      /// <summary>
      /// One GUID per uploader, and the whole file travels as this single block. PutBlock and
      /// PutBlockList both send the base64 of this GUID text; PutBlock also URL-encodes it for its
      /// query string.
      /// </summary>
      private string blockId;

      private string endpointUrl;

      /// <summary>
      /// Stored without any leading '?', so it can follow either "?" or "&amp;" in the request
      /// URLs.
      /// </summary>
      private string sasToken;

      private ResultRow session;

      private StageInfo stageInfo;

      private string localFile;

      /// <summary>
      /// Master key length in bits, or 0 when there is no master key; 0 turns encryption off in
      /// PutBlock.
      /// </summary>
      private int keySize;

      /// <summary>
      /// Base64 SHA-256 of the local, unencrypted file. PutBlockList and SetBlobMetadata send it as
      /// the x-ms-meta-sfcdigest header.
      /// </summary>
      private string digest;

      private byte[] masterKey;

      private byte[] contentKey;

      /// <summary>
      /// Set only by the second cipher configuration in EncryptFile, so it stays null when PutBlock
      /// skips encryption.
      /// </summary>
      private byte[] encryptedKey;

      public AzureBlobUploader(
          ResultRow session,
          StageInfo stageInfo)
      {
        this.session = session;
        this.Initialize(
               stageInfo);
      }

      /// <summary>
      /// The three steps run in order on the same fileName, and an exception in any step skips the
      /// rest. The wrapper keeps the original text through GetExceptionMessage.
      /// </summary>
      public void Upload(string fileName) {
        try {
          this.PutBlock(fileName);

          PutBlockList(fileName);

          SetBlobMetadata(fileName);

        } catch (System.Exception exception) {

          throw
              new DetailedException(
                  "CoreException",
                  "Upload to azure failed. Error: " +
                  Utilities.GetExceptionMessage(exception)
                  );
        }
      }

      private void Initialize(StageInfo stageInfo) {

        this.stageInfo = stageInfo;

        blockId =
            Guid.NewGuid().ToString();

        string token =
            this.stageInfo.Credentials.GetItem(
            "AZURE_SAS_TOKEN");

        bool missing =
            Utilities.IsNullOrEmpty(
            token);

        // A missing or empty token throws here, before any URL is built.
        if (missing) {
          throw new DetailedException("CoreException", "The Anonymous credentials from Azure were not supported.");
        }

        // Example: "?sv=x&sig=y" becomes "sv=x&sig=y". Without this step the query strings would
        // hold "??sv" or "&?sv".
        if (token.StartsWith("?"))
        {
          token =
              StringSlicer.Slice(token,
                  1,
                  token.Length);
        }

        this.sasToken =
            token;

        this.endpointUrl =
            Utilities.FormatWithArgs(
                            "https://{0}.{1}",
                            new string[2] {
                            this.stageInfo.StorageAccount,
                            this.stageInfo.EndPoint}
                            );

        string queryStageMasterKey =
            this.stageInfo.EncryptionMaterial.GetItem(
            "queryStageMasterKey");

        missing =
            Utilities.IsNullOrEmpty(
                queryStageMasterKey);

        // Example: a 16-byte decoded key gives keySize 128, and a 32-byte key gives 256.
        if (missing) {
          this.keySize = 0;
        } else {
          masterKey =
              Utilities.DecodeBase64ToBytes(
              queryStageMasterKey);

          this.keySize =
              masterKey.Length * 8;
        }
      }

      private void PutBlock(string fileName) {

        // localFile is what gets hashed and what EncryptFile reads, so it must be set before the
        // encryption branch.
        localFile = RestRequestHandler.EncodeToken(
            fileName);

        ChunkReader reader =
            new ChunkReader(
                localFile);

        // The hash covers the file before any encryption. The reader is closed once ComputeHash
        // has consumed the stream.
        digest =
            Utilities.EncodeBase64Bytes(
            HashAlgorithm.Create(
                "SHA256").ComputeHash(
                    reader));

        reader.Close();

        TextBuilder urlBR =
            new TextBuilder();

        urlBR
            .Append(endpointUrl)
            .Append("/")
            .Append(stageInfo.Location)
            .Append("/")
            .Append(Utilities.GetPathName(
                  fileName))
            .Append("?")
            .Append("blockid=").Append(
                    Utilities.EncodeUrlQuotes(
                    Utilities.EncodeBase64Text(blockId)))
            .Append("&")
            .Append(sasToken)
            .Append("&")
            .Append("comp=block")
            .Append("&")
            .Append("api-version=2015-07-08");

        string filename;

        filename =
            localFile;

        // Encryption runs only when 0 < keySize < 256. A 16-byte key (128 bits) encrypts; a
        // missing key (0) or a 32-byte key (256) sends localFile unchanged.
        bool skipEncryption =
            keySize <= 0 ||
            !(keySize < 256);

        if (!skipEncryption) {
          filename =
              EncryptFile();
        }

        HttpTestRequest request =
            new HttpTestRequest(
                session);

        request.SetContentType("");

        request.SetAuthenticationType("none");

        request.SetUrl(
            urlBR.ToString());

        request.SetAccept(
            "application/xml");

        request
            .AddHeader(
                "x-ms-version",
                "2015-07-08");

        request
            .AddHeader(
                "x-ms-client-request-id",
                System.Guid.NewGuid().ToString());

        request
            .AddHeader(
                "Connection",
                "keepalive");

        HttpRequestRunner runner =
            new HttpRequestRunner(
                request);

        // The body is read from the file at filename, which is the "~" copy when EncryptFile ran.
        // ResetState sits in finally, so the runner is reset whether the PUT succeeds or throws.
        try {
          runner.SetPostDataUrl(
              "file://" + filename);

          runner.Put();

        } finally {
          runner.ResetState();
        }
      }

      /// <summary>
      /// Commits the block sent by PutBlock. The same request also carries the encryption data, the
      /// digest and the material description as x-ms-meta headers.
      /// </summary>
      private void PutBlockList(string fileName) {

        TextBuilder urlBR =
            new TextBuilder();

        urlBR
            .Append(endpointUrl)
            .Append("/")
            .Append(stageInfo.Location)
            .Append("/")
            .Append(
                  Utilities.GetPathName(
                  fileName))
            .Append("?")
            .Append(sasToken)
            .Append("&")
            .Append("comp=blocklist")
            .Append("&")
            .Append("api-version=2015-07-08");

        HttpTestRequest request =
            new HttpTestRequest(
                session);

        request.SetUrl(
            urlBR.ToString());

        request.SetAccept(
            "application/xml");

        request.AddHeader(
                "x-ms-version",
                "2015-07-08");

        request.AddHeader(
                "x-ms-clint-request-id",
                Guid.NewGuid().ToString());

        request.AddHeader(
                "x-ms-meta-encryptiondata",
                this.BuildEncryptionData());

        request.AddHeader(
                "x-ms-meta-sfcdigest",
                digest);

        request.AddHeader(
                "x-ms-meta-matdesc",
                this.BuildMaterialDescription());

        HttpRequestRunner runner =
            new HttpRequestRunner(
                request);

        string body;
        try {
          // The list names only the one block id, in the same base64 form PutBlock used, so the
          // blob consists of exactly that block. SetPostDataUrl is given the XML text itself, not
          // a file URL.
          body =
              Utilities.FormatWithArg(
              "<?xml version=\"1.0\" ?>" +
              "<BlockList><Latest>{0}</Latest></BlockList>",
              Utilities.EncodeBase64Text(blockId));

          runner.SetPostDataUrl(body);

          runner.Put();

        } finally {
          runner.ResetState();
        }
      }

      /// <summary>
      /// Sends the same three metadata headers again, this time with comp=metadata and no body.
      /// </summary>
      private void SetBlobMetadata(string fileName) {

        TextBuilder urlBR =
            new TextBuilder();

        urlBR
            .Append(endpointUrl)
            .Append("/")
            .Append(stageInfo.Location)
            .Append("/")
            .Append(
                  Utilities.GetPathName(
                  fileName))
            .Append("?")
            .Append(sasToken)
            .Append("&")
            .Append("comp=metadata")
            .Append("&")
            .Append("api-version=2015-07-08");

        HttpTestRequest request =
            new HttpTestRequest(
                session);

        request.SetUrl(
            urlBR.ToString());

        request.SetAccept(
            "application/xml");

        request.AddHeader(
                "x-ms-version",
                "2015-07-08");

        request.AddHeader(
                "x-ms-clint-request-id",
                System.Guid.NewGuid().ToString());

        request.AddHeader(
                "x-ms-meta-encryptiondata",
                this.BuildEncryptionData());

        request.AddHeader(
                "x-ms-meta-sfcdigest",
                digest);

        request.AddHeader(
                "x-ms-meta-matdesc",
                this.BuildMaterialDescription());

        HttpRequestRunner runner =
            new HttpRequestRunner(
                request);

        try {
          runner.Put();

        } finally {
          runner.ResetState();
        }
      }

      /// <summary>
      /// contentKey and iv are both random and sized to the master key, e.g. 16 bytes each for a
      /// 128-bit key. The output path is localFile + "~", which PutBlock then uploads. First
      /// configuration: CBC/PKCS7 with iv as salt, contentKey as key, localFile as password and the
      /// output path as provider, followed by ResetState and Finish. Second configuration:
      /// ECB/PKCS7 with masterKey as salt and iv as IV; Process(iv, true) then yields encryptedKey.
      /// </summary>
      private string EncryptFile() {

        contentKey =
            CryptoHelper.GenerateRandomBytes(
                masterKey.Length);

        byte[] iv =
            CryptoHelper.GenerateRandomBytes(
                masterKey.Length);

        string encryptFile =
            localFile + "~";

        CipherWrapper encrypter =
            new CipherWrapper();

        encrypter.SetModeByName(
            "cbc");

        encrypter.SetPadding(
            "PKCS7");

        encrypter.SetSalt(iv);

        encrypter.SetKey(contentKey);

        encrypter.SetPassword(
            localFile);

        encrypter.SetProvider(
            encryptFile);

        encrypter.ResetState();

        encrypter.Finish();

        encrypter.SetModeByName(
            "ecb");

        encrypter.SetPadding(
            "PKCS7");

        encrypter.SetSalt(
            masterKey);

        encrypter.SetIv(
            iv);

        encryptedKey =
            encrypter.Process(
                iv,
                true);

        string resultStr =
            encryptFile;

        return
            resultStr;
      }

      /// <summary>
      /// Builds the x-ms-meta-encryptiondata value from CountedLists of alternating name and value
      /// items, with a nested list standing for an object value. The parts are EncryptionMode,
      /// WrappedContentKey, EncryptionAgent, ContentEncryptionIV and KeyWrappingMetadata,
      /// serialized by SerializeToJson. It reads contentKey and encryptedKey, which only
      /// EncryptFile sets.
      /// </summary>
      private string BuildEncryptionData() {

        string iv =
            Utilities.EncodeBase64Bytes(
                contentKey);

        string encryptKey =
            Utilities.EncodeBase64Bytes(
            encryptedKey);

        CountedList encryptionAgents =
            new CountedList();

        encryptionAgents.Add(
                 "EncryptionMode");

        encryptionAgents.Add(
                 "FullBlob");

        CountedList wrappedContentKey =
            new CountedList();

        wrappedContentKey.Add(
                 "KeyId");

        wrappedContentKey.Add(
                 "symmKey1");

        wrappedContentKey.Add(
                 "EncryptedKey");

        wrappedContentKey.Add(
                 encryptKey);

        wrappedContentKey.Add(
                 "Algorithm");

        wrappedContentKey.Add(
                 "AES_CBC_256");

        encryptionAgents.Add(
                 "WrappedContentKey");

        encryptionAgents.Add(
                 wrappedContentKey);

        CountedList encryptionAgent =
            new CountedList();

        encryptionAgent.Add(
                 "Protocol");

        encryptionAgent.Add(
                 "1.0");

        encryptionAgent.Add(
                 "EncryptionAlgorithm");

        encryptionAgent.Add(
                 "AES_CBC_256");

        encryptionAgents.Add(
                 "EncryptionAgent");

        encryptionAgents.Add(
                 encryptionAgent);

        encryptionAgents.Add(
                 "ContentEncryptionIV");

        encryptionAgents.Add(
                 iv);

        CountedList keyData =
            new CountedList();

        keyData.Add(
                 "EncryptionLibrary");

        keyData.Add(
                 "Java 5.3.0");

        encryptionAgents.Add(
                 "KeyWrappingMetadata");

        encryptionAgents.Add(
                 keyData);

        string resultStr =
                RestRequestHandler.SerializeToJson(
                encryptionAgents);

        return
            resultStr;
      }

      /// <summary>
      /// Builds the x-ms-meta-matdesc value from queryId (taken from the encryption material),
      /// smkId and keySize. keySize is written as text, e.g. 128 becomes "128", and the list is
      /// serialized with SerializeToJson.
      /// </summary>
      private string BuildMaterialDescription() {

        CountedList keyData =
            new CountedList();

        keyData.Add(
                 "queryId");

        keyData.Add(
                stageInfo.EncryptionMaterial.GetItem(
                 "queryId"));

        keyData.Add(
                 "smkId");

        keyData.Add(
                 stageInfo.EncryptionMaterial.GetItem(
                  ""));

        keyData.Add(
                 "keySize");

        keyData.Add(
            "" + keySize);

        string resultStr =
                RestRequestHandler.SerializeToJson(
                keyData);

        return
            resultStr;
      }
    }
}
