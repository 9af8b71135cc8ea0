/*
 * Registers a protobuf file descriptor and two enums with Google.Protobuf reflection. The static
 * constructor decodes an embedded Base64 descriptor and builds a FileDescriptor with no
 * dependencies, listing BssIdentityErrorCode and AddAccountSource as its enum types and no
 * messages. The Descriptor property returns that instance, built once before the class is first
 * used. Each enum member carries an OriginalName attribute that links its C# name to its name in
 * the schema.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Google.Play.Games.Service.MibeRa.Identity {

  /// <summary>Holder for reflection information generated from Identity/Proto/identity_stripped.proto</summary>
  public static partial class IdentityStrippedReflection {

    #region Descriptor
    /// <summary>File descriptor for Identity/Proto/identity_stripped.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static IdentityStrippedReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiZJZGVudGl0eS9Qcm90by9pZGVudGl0eV9zdHJpcHBlZC5wcm90bxIwaHBl",
            "LnNlcnZpY2UuZ29vZ2xlZGVza3RvcHNlcnZpY2VzLmlkZW50aXR5LnByb3Rv",
            "Km8KFEJzc0lkZW50aXR5RXJyb3JDb2RlEh4KGkJTU19JREVOVElUWV9FUlJP",
            "Ul9DT0RFX09LEAASMAorQlNTX0lERU5USVRZX0VSUk9SX0NPREVfRU1QVFlf",
            "UkVGUkVTSF9UT0tFThDoByIFCAEQ5wcqjAEKEEFkZEFjY291bnRTb3VyY2US",
            "HgoaQUREX0FDQ09VTlRfU09VUkNFX1VOS05PV04QABInCiNBRERfQUNDT1VO",
            "VF9TT1VSQ0VfQUNDT1VOVFNfU1RPUkFHRRABEi8KK0FERF9BQ0NPVU5UX1NP",
            "VVJDRV9JREVOVElUWV9BQ0NPVU5UX01PTklUT1IQAkI7qgI4R29vZ2xlLlBs",
            "YXkuR2FtZXMuU2VydmljZS5Hb29nbGVEZXNrdG9wU2VydmljZXMuSWRlbnRp",
            "dHliBnByb3RvMw=="));
      // The empty FileDescriptor array means no imported files. The two nulls mean no extensions
      // and no message types are registered.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Google.Play.Games.Service.MibeRa.Identity.BssIdentityErrorCode), typeof(global::Google.Play.Games.Service.MibeRa.Identity.AddAccountSource), }, null, null));
    }
    #endregion

  }
  #region Enums
  /// <summary>
  /// The codes jump from 0 to 1000, so their numeric values are not contiguous. Code that switches
  /// on them must not assume a dense range.
  /// </summary>
  public enum BssIdentityErrorCode {
    [pbr::OriginalName("BSS_IDENTITY_ERROR_CODE_OK")] Ok = 0,
    [pbr::OriginalName("BSS_IDENTITY_ERROR_CODE_EMPTY_REFRESH_TOKEN")] EmptyRefreshToken = 1000,
  }

  /// <summary>
  /// Zero is Unknown, which is the value a proto3 enum field holds when it is unset.
  /// </summary>
  public enum AddAccountSource {
    [pbr::OriginalName("ADD_ACCOUNT_SOURCE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ADD_ACCOUNT_SOURCE_ACCOUNTS_STORAGE")] AccountsStorage = 1,
    [pbr::OriginalName("ADD_ACCOUNT_SOURCE_IDENTITY_ACCOUNT_MONITOR")] IdentityAccountMonitor = 2,
  }

  #endregion

}

#endregion Designer generated code
