/*
 * Holds where a stage lives, its account and endpoint, and maps of credentials and encryption
 * material, as filled by StageUploadJob.ParseStageInfo. The constructor creates both maps empty,
 * so SetItem and GetItem can be used on a new instance.
 */
namespace SqlFunctions {

    internal sealed class StageInfo
    {
      public TypedHashtable<string, string> Credentials;

      public TypedHashtable<string, string> EncryptionMaterial;

      public string Location;

      public string Path;

      public string LocationType;

      public string StorageAccount;

      public string Region;

      public string StagePath;

      public string EndPoint;

      public StageInfo() {
        EncryptionMaterial =
            new TypedHashtable<string, string>();

        Credentials =
            new TypedHashtable<string, string>();
      }
    }
}
