/*
 * Data contract for one shared recent file, identified by account and file key, with display name,
 * owner, access string, favourite flag and last access time in UTC. LocalFilesHolder evicts by
 * AccessDateUtc, and the attribute names fix the serialized element names.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;

[DataContract(Name = "SharedRecentFile", Namespace = "http://quarefen.com")]
public class SharedRecentFile
{
    [DataMember(Name = "AccessDateUtc")]
    public DateTime AccessDateUtc { get; set; }

    [DataMember(Name = "Account")]
    public string Account { get; set; }

    [DataMember(Name = "FileKey")]
    public string FileKey { get; set; }

    [DataMember(Name = "FileName")]
    public string FileName { get; set; }

    [DataMember(Name = "OwnerName")]
    public string OwnerName { get; set; }

    [DataMember(Name = "IsFavourite")]
    public bool IsFavourite { get; set; }

    [DataMember(Name = "Access")]
    public string Access { get; set; }
}
