/*
 * Generated protobuf reflection holder for PcIdState. Its static constructor decodes an embedded
 * base64 serialized file descriptor and builds it with no dependency files. It then binds the
 * single message to the PcIdState class and its parser, with one field, PcId.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Google.Play.Games.Service.MibeRa.PcId {

  /// <summary>Holder for reflection information generated from PcId/Proto/pcid_stripped.proto</summary>
  public static class PcidStrippedReflection {
    #region Descriptor
    /// <summary>File descriptor for PcId/Proto/pcid_stripped.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PcidStrippedReflection() {
      // The concatenated chunks form one base64 string whose decoded bytes are read as a whole
      // descriptor, so the chunks are not meant for hand editing.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5QY0lkL1Byb3RvL3BjaWRfc3RyaXBwZWQucHJvdG8SLGhwZS5zZXJ2aWNl",
            "Lmdvb2dsZWRlc2t0b3BzZXJ2aWNlcy5wY2lkLnByb3RvIhoKCVBjSWRTdGF0",
            "ZRINCgVwY19pZBgBIAEoCUI3qgI0R29vZ2xlLlBsYXkuR2FtZXMuU2Vydmlj",
            "ZS5Hb29nbGVEZXNrdG9wU2VydmljZXMuUGNJZGIGcHJvdG8z"));
      // The empty dependency array and the null enum and extension info mean the descriptor stands
      // alone and maps only the PcIdState message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Play.Games.Service.MibeRa.PcId.PcIdState), global::Google.Play.Games.Service.MibeRa.PcId.PcIdState.Parser, new[]{ "PcId" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
