/*
 * Loads a folder of files through a temporary stage and then runs a statement against it.
 * RunUpload creates the stage with a CREATE TEMPORARY STAGE statement. It then posts a PUT
 * statement to the query endpoint, which returns the stage's location, credentials and encryption
 * material. Next it uploads each file to Azure or S3 according to the location type, and finally
 * runs the stored SQL text with the stage path. The folder is deleted afterwards, whether or not
 * the steps succeed, and Visit collects the rows that CreateTemporaryStage checks.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {

  internal class StageUploadJob
   :
    RestRequestHandler,
    IQueryBuilder,
    IRowVisitor
  {
    /// <summary>
    /// Set by RequestStageInfo and read by UploadFile and CopyFromStage, so the stage must be
    /// requested before either of them runs.
    /// </summary>
    private StageInfo stageInfo = null;

    private string sqlText = "";

    /// <summary>
    /// Filled through Visit and never cleared, so CreateTemporaryStage checks every row received
    /// since construction.
    /// </summary>
    private TypedList<ResultRow> results = new TypedList<ResultRow>();

    public StageUploadJob() {
    }

    public string GetName() {
      string recStmt = null;

      return (recStmt);
    }

    public void Build(ISchemaEditor eb) {
      this.Initialize(eb);
      this.RunUpload();
    }

    public void Visit(ResultRow resultSet) {
      this.results.Add(resultSet);
    }

    /// <summary>
    /// The order matters: the stage name feeds the PUT path, the stage info drives the uploads, and
    /// the final statement needs the stage path. Any exception becomes a DetailedException carrying
    /// its message.
    /// </summary>
    public void RunUpload() {
      this.sqlText =
          this.sessionProperties.GetValueByName("sqltext");
      string uploadFolder =
          this.sessionProperties.GetValueByName("uploadfolder");

      try {
        string stageName =
            this.CreateTemporaryStage();

        this.stageInfo =
            this.RequestStageInfo(uploadFolder, stageName);

        this.UploadFolder(uploadFolder);

        this.CopyFromStage();

      } catch (System.Exception exception) {
        throw new DetailedException("CoreException", Utilities.GetExceptionMessage(exception));

      } finally {
        Utilities.DeleteDirectory(uploadFolder);
      }
    }

    private string CreateTemporaryStage() {
      ResultRow currBSM =
          RecordFactory.CreateEmpty();

      Utilities.CopyItems(this.sessionProperties, currBSM, false);

      // The stage name is a GUID with '-' replaced by '_' and prefixed with SYSTEM$BIND_, e.g.
      // SYSTEM$BIND_0a1b2c3d_4e5f_....
      string stageName =
          System.Guid.NewGuid().ToString();

      stageName =
          Utilities.ReplaceIfNotEmpty(
              stageName,
              "-",
              "_");

      stageName =
          "SYSTEM$BIND_" +
          stageName;

      // Creates the stage with a CSV file format, fixed date, time and timestamp formats, and
      // optional double-quote enclosure of fields.
      string createStageStmt =
          Utilities.FormatWithArgs(
          "CREATE " +
          "TEMPORARY " +
          "STAGE " +
          "{0} " +
          "file_format=( " +
          "type=csv " +
          "date_format='YYYY-MM-DD' " +
          "time_format='HH24:MI:SS' " +
          "timestamp_format='YYYY-MM-DD HH24:MI:SSTZH:TZM' " +
          "field_optionally_enclosed_by='\\\"')",
           new string[1] {
             stageName
           });

      currBSM.SetField("sqltext", createStageStmt);
      ((OperationCall) this.connectionConfig).CallWithOptions(
          new AsyncQueryCommand(),
          currBSM,
          this);

      int index = 0;
      // Running the statement with this as visitor fills results. Each row whose @isschema flag is
      // not true must have a status containing "successfully created"; otherwise its message is
      // thrown.
      while (index < this.results.GetCount()) {
        ResultRow recordBSM =
            this.results.GetElement(index);

        // A missing or unparsable flag counts as false.
        bool isSchema =
            Utilities.ParseBoolStrict(
                recordBSM.GetValueByName("@isschema"),
                false);

        if (!isSchema) {
          string status =
              recordBSM.GetValueByName("status");

          if (status.IndexOf("successfully created") < 0) {
            throw
             new DetailedException(
              "CoreException",
              recordBSM.GetValueByName("message"));
          }
        }
        index++;
      }

      return (stageName);
    }

    private StageInfo RequestStageInfo(string uploadFolder, string stageName) {
      ResultRow inputBSM =
          RecordFactory.CreateEmpty();

      Utilities.CopyItems(this.sessionProperties, inputBSM, false);

      string output =
          Guid.NewGuid().ToString();

      // Example: stage SYSTEM$BIND_x and GUID g give @SYSTEM$BIND_x/g. This path is kept as
      // StagePath for CopyFromStage.
      string stagePath =
          "@" +
          stageName +
          "/" +
          output;

      string putStmt =
          Utilities.FormatWithArgs(
          "PUT " +
          "'file://{0}*' " +
          "'{1}' " +
          "overwrite=true " +
          "auto_compress=false " +
          "source_compression=gzip",
          new string[2] {
            uploadFolder,
            stagePath
          });

      // Replaces each single backslash with four, e.g. C:\tmp\ becomes C:\\\\tmp\\\\.
      putStmt =
          Utilities.ReplaceIfNotEmpty(
          putStmt,
          "\\",
          "\\\\\\\\");

      inputBSM.SetField("sqltext", putStmt);

      TextBuilder cloudServerUrlSBR =
          new TextBuilder();

      string prefix =
          this.sessionProperties.GetValueByName("url");

      // An empty url throws IndexOutOfRangeException here.
      bool endsWithSlash =
          prefix[prefix.Length - 1] == '/';

      if (!endsWithSlash) {
        prefix += "/";
      }

      cloudServerUrlSBR
          .Append(prefix)
          .Append("queries/v1/query-request")
          .Append("?");

      cloudServerUrlSBR
          .Append("requestId=")
          .Append(
              Guid.NewGuid().ToString());

      CountedList resultBRO =
          this.BuildQueryBody(inputBSM);

      string jsonStr =
          RestRequestHandler.SerializeToJson(
              resultBRO);

      // Posts the body built from the PUT statement with the session token; the JSON reply becomes
      // the StageInfo.
      string jsonSolutionStr =
          this.SendRequest(
              cloudServerUrlSBR.ToString(),
              jsonStr,
              this.sessionProperties.GetValueByName("_sessiontoken"));

      StageInfo info =
          this.ParseStageInfo(
              jsonSolutionStr);

      info.StagePath =
          stagePath;

      return (info);
    }

    /// <summary>
    /// Uploads files one by one in the order GetFilesInDirectory returns them, and the first
    /// failure stops the loop. FilterRule exceptions pass through unchanged; others are wrapped
    /// together with the folder name.
    /// </summary>
    private void UploadFolder(string uploadFolder) {
      try {
        string[] uploadFileArr =
            Utilities.GetFilesInDirectory(uploadFolder, "*");

        int index = 0;
        while (index < uploadFileArr.Length) {
          this.UploadFile(uploadFileArr[index]);
          index++;
        }

      } catch (FilterRule exception) {
        throw
            exception;

      } catch (System.Exception exception) {
        throw
            new DetailedException("CoreException",
                   Utilities.FormatWithArgs(
                       "Uploading the data from '{0}' failed. Exception: '{1}'",
                       new string[2] {
                         uploadFolder,
                         Utilities.GetExceptionMessage(exception)
                       }));
      }
    }

    /// <summary>
    /// Runs the stored SQL text with the stage path attached as the stagepath field. No visitor is
    /// passed here, so its rows do not reach results.
    /// </summary>
    private void CopyFromStage() {
      ResultRow inputBSM =
          RecordFactory.CreateEmpty();

      Utilities.CopyItems(this.sessionProperties, inputBSM, false);

      inputBSM.SetField(
          "sqltext",
          this.sqlText);

      inputBSM.SetField(
          "stagepath",
          this.stageInfo.StagePath);

      ((OperationCall) this.connectionConfig).Call(
          new AsyncQueryCommand(),
          inputBSM);
    }

    private StageInfo ParseStageInfo(string jsonStr) {
      JsonNode2 xmlParser =
          new JsonNode2();

      xmlParser.SetInput(jsonStr);
      xmlParser.SetBuildTree(true);
      xmlParser.Parse();

      xmlParser.SetXPath("/json/success");

      // A false, missing or unparsable /json/success throws, with /json/message as the text.
      bool success =
          Utilities.ParseBoolStrict(
              xmlParser.GetXText(),
              false);

      if (!success) {
        xmlParser.SetXPath("/json/message");

        throw
            new DetailedException(
                "CoreException",
                xmlParser.GetXText());
      }

      StageInfo outputOVx =
          new StageInfo();

      xmlParser.SetXPath("/json/data/encryptionMaterial");

      // Copies every child of encryptionMaterial that has a non-empty name and value, e.g.
      // queryStageMasterKey, which the uploaders decode.
      int index = 0;
      while (index < xmlParser.GetChildCount()) {
        string key =
            xmlParser.GetChildName(index);

        string value =
            Utilities.UnescapeJsonOptions(
            xmlParser.GetChildText(index),
            true);

        bool skip =
            Utilities.IsNullOrEmpty(key) ||
            Utilities.IsNullOrEmpty(value);

        if (!skip) {
          outputOVx.EncryptionMaterial.SetItem(key, value);
        }
        index++;
      }

      xmlParser.SetXPath("/json/data/stageInfo/location");

      outputOVx.Location =
          Utilities.UnescapeJsonOptions(
          xmlParser.GetXText(),
          true);

      xmlParser.SetXPath("/json/data/stageInfo/locationType");

      outputOVx.LocationType =
          Utilities.UnescapeJsonOptions(
          xmlParser.GetXText(),
          true);

      xmlParser.SetXPath("/json/data/stageInfo/region");

      outputOVx.Region =
          Utilities.UnescapeJsonOptions(
          xmlParser.GetXText(),
          true);

      xmlParser.SetXPath("/json/data/stageInfo/storageAccount");

      outputOVx.StorageAccount =
          Utilities.UnescapeJsonOptions(
          xmlParser.GetXText(),
          true);

      xmlParser.SetXPath("/json/data/stageInfo/endPoint");

      outputOVx.EndPoint =
          Utilities.UnescapeJsonOptions(
          xmlParser.GetXText(),
          true);

      xmlParser.SetXPath("/json/data/stageInfo/creds");

      index = 0;
      // Credentials are copied the same way, skipping entries with an empty name or value.
      while (index < xmlParser.GetChildCount()) {
        string key =
            xmlParser.GetChildName(index);

        string value =
            Utilities.UnescapeJsonOptions(
            xmlParser.GetChildText(index),
            true);

        bool skip =
            Utilities.IsNullOrEmpty(key) ||
            Utilities.IsNullOrEmpty(value);

        if (!skip) {
          outputOVx.Credentials.SetItem(key, value);
        }
        index++;
      }

      string location =
          outputOVx.Location;

      bool isAzure =
          Utilities.EqualsIgnoreCase(
              outputOVx.LocationType,
              "AZURE");

      // For Azure the full location is also used as Path. Otherwise the first '/' splits it:
      // "bucket/a/b" gives Location "bucket" and Path "a/b", and with no '/', Path is "" and
      // Location stays whole.
      if (isAzure) {
        outputOVx.Path = location;

      } else {

        bool hasSlash =
            location.Contains("/");

        if (!hasSlash) {
          outputOVx.Path = "";
          outputOVx.Location = location;

        } else {
          outputOVx.Path =
              StringSlicer.Slice(
                  location,
                  location.IndexOf("/") + 1);
          outputOVx.Location =
              StringSlicer.Slice(
                  location,
                  0,
                  location.IndexOf("/"));
        }
      }

      return (outputOVx);
    }

    private void UploadFile(string tobeUploadFilestr) {
      // The comparison ignores case, so "Azure" matches "AZURE" from ParseStageInfo; any other
      // type goes to S3.
      bool isAzure =
          Utilities.EqualsIgnoreCase(
          this.stageInfo.LocationType,
          "Azure");

      if (isAzure) {
        this.UploadToAzure(tobeUploadFilestr);
      } else {
        this.UploadToS3(tobeUploadFilestr);
      }
    }

    private void UploadToAzure(string tobeUploadFilestr) {
      // Creates a new uploader for each file, so each file gets its own block id.
      AzureBlobUploader uploader =
          new AzureBlobUploader(
              this.sessionProperties,
              this.stageInfo);

      uploader.Upload(tobeUploadFilestr);
    }

    private void UploadToS3(string tobeUploadFilestr) {

      RestRequestHandler.EncodeToken(tobeUploadFilestr);

      string fileName =
          Utilities.GetPathName(
              tobeUploadFilestr);

      // Only the name with "~" appended is split. If no such file exists, the part list is empty
      // and no part is sent, but the client calls that follow still run.
      string[] filePartArr =
          this.SplitFile(
          tobeUploadFilestr + "~");

      byte[] masterKey =
          Utilities.DecodeBase64ToBytes(
          this.stageInfo.EncryptionMaterial.GetItem(
          "queryStageMasterKey"));

      int keySize =
          masterKey.Length * 8;

      // Parts are encrypted only when the master key decodes to 32 bytes (256 bits).
      if (keySize == 256) {
        filePartArr =
            this.EncryptParts(
            this.stageInfo.EncryptionMaterial.GetItem(
            "queryStageMasterKey"),
            filePartArr);
      }

      ServiceClient client =
          new ServiceClient();

      client.SetEndpoint(this.stageInfo.Credentials.GetItem("AWS_ID"));

      client.SetProfile(this.stageInfo.Credentials.GetItem("AWS_KEY"));

      client.SetBucket(this.stageInfo.Region);

      client.ReadValue("SessionToken=" +
                  this.stageInfo.Credentials.GetItem("AWS_TOKEN"));

      client.SetRetryCount(1);

      client.SetRegion(this.stageInfo.Location);

      // Example: Path "a/b" or "a/b/" with file "f.csv" gives "a/b/f.csv"; an empty Path gives
      // "/f.csv".
      string s3FilePath =
          this.stageInfo.Path;

      if (s3FilePath.EndsWith("/")) {
        fileName =
            s3FilePath +
            fileName;

      } else {
        fileName =
            s3FilePath +
            "/" +
            fileName;
      }

      int partNumber = 1;

      // The id returned for the key is passed with every part and to the two closing calls.
      string uploadId =
          client.ReadText(fileName);

      int index = 0;
      // Part numbers start at 1 and rise by one per part file, in the order SplitFile produced
      // them.
      while (index < filePartArr.Length) {
        client.SetAccessKey(filePartArr[index]);

        client.SetNamedOption(fileName, partNumber++, uploadId);

        index++;
      }

      client.SetMetadata(fileName, uploadId);

      client.SetHeader(fileName, uploadId);
    }

    /// <summary>
    /// Splits the file into parts of 5,248,000 bytes named name + index + ".part". A file up to
    /// that size is moved, not copied, to name + "0.part". Example: 12,000,000 bytes gives parts 0
    /// and 1 of 5,248,000 bytes and part 2 of 1,504,000. IOExceptions become DetailedException.
    /// </summary>
    private string[] SplitFile(string fileStr) {

      bool exists =
          Utilities.FileExists(fileStr) &&
          fileStr.EndsWith("~");

      if (!exists) {
        return
            new string[0];
      }

      try {

        int partIndex = 0;

        long length =
            Utilities.GetFileSize(fileStr);

        if (length <= 5248000L) {
          Utilities.MoveFileOrDirectory(
              fileStr,
              fileStr + partIndex +
              ".part");

          string[] resultStrArr =
              new string[] {
                fileStr + partIndex +
                ".part"
              };

          return
              resultStrArr;
        }

        ItemList<string> resultStrLst =
            new ItemList<string>();

        byte[] btyArr =
            new byte[5248000];

        ChunkReader reader =
            new ChunkReader(fileStr);

        while (length > 0L) {

          string newName =
              fileStr +
              partIndex +
              ".part";

          OutputStream writer =
              new OutputStream(newName);

          // Writes and subtracts the count actually read, so a short read only produces a smaller
          // part, followed by another.
          int read =
              reader.ReadBlock(
                  btyArr, 0, 5248000);

          writer.WriteBlock(
              btyArr, 0, read);

          writer.Close();

          resultStrLst.Add(
              newName);

          btyArr =
              new byte[5248000];

          length =
              length - read;

          partIndex++;
        }

        reader.Close();

        return
            resultStrLst.ToArray();

      } catch (System.IO.IOException exception) {

        throw
            new DetailedException(
                "CoreException",
                Utilities.GetExceptionMessage(
                    exception));
      }
    }

    /// <summary>
    /// The key must decode to 32 bytes, or the method throws. Each part is read 1024 bytes at a
    /// time, and every piece is encrypted on its own with AES-ECB and PKCS7 padding. Example: a
    /// 1024-byte piece becomes 1040 bytes, and a final 452-byte piece becomes 464. Output goes to
    /// the part name + "~", and the new names are returned in the same order.
    /// </summary>
    private string[] EncryptParts(
                       string key,
                       string[] partfile_tobeUploadedArr) {

        byte[] keyBytes = Utilities.DecodeBase64ToBytes(key);

        int keySize =
            keyBytes.Length * 8;

        if (keySize != 256)
        {
          throw new DetailedException("CoreException", "encrypt key wrong.");
        }

        string[] encrypted_partfile_tobeUploadedArr =
            new string[partfile_tobeUploadedArr.Length];

        AesProvider aesProvider =
            new AesProvider();

        CryptoHelper.SetKey(aesProvider, keyBytes);

        CryptoHelper.SetPadding(
            aesProvider,
            PaddingMode.PKCS7);

        CryptoHelper.SetMode(
            aesProvider,
            CipherMode.ECB);

        int index = 0;
        while (index < partfile_tobeUploadedArr.Length) {

          byte[] inputByteArr =
              new byte[1024];

          ChunkReader input =
              new ChunkReader(
                  partfile_tobeUploadedArr[index]);

          string outFile =
              partfile_tobeUploadedArr[index] + "~";

          OutputStream output =
              new OutputStream(outFile);

          int read;
          while ((read = input.Read(inputByteArr)) > 0) {

            // Creates a fresh encryptor per piece; TransformFinalBlock pads each piece separately.
            byte[] outputByteArr =
                aesProvider.CreateEncryptor().TransformFinalBlock(
                    inputByteArr, 0, read);

            output.Write(outputByteArr);
          }

          input.Close();
          output.Close();

          encrypted_partfile_tobeUploadedArr[index] = outFile;

          index++;
        }

        return
            encrypted_partfile_tobeUploadedArr;
    }
  }
}
