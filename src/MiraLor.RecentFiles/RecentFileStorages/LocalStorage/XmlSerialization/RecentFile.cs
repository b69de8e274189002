/*
 * Data contract for one local recent file: its path, last access time in UTC and favourite flag,
 * with element names and namespace fixed by the attributes.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.XmlSerialization;

[DataContract(Name = "RecentFile", Namespace = "http://quarefen.com")]
public class RecentFile
{
    [DataMember(Name = "AccessDateUtc")]
    public DateTime AccessDateUtc { get; set; }

    [DataMember(Name = "FilePath")]
    public string FilePath { get; set; }

    [DataMember(Name = "IsFavourite")]
    public bool IsFavourite { get; set; }
}
