/*
 * Positional record naming a file by account and key, compared by value.
 */
namespace MiraLor.Cloud;

public record FileId(string Account, string Key);
