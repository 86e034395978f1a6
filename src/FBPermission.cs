using System;
using System.Collections.Generic;

/// <summary>
/// The Graph API answer of /me/permissions (FacebookManager reads it with JsonUtility).
/// </summary>
[Serializable]
public class FBPermission
{
    /// <summary>
    /// JsonUtility fills fields by name, so data and the pair fields must keep the Graph API key
    /// names.
    /// </summary>
    public List<FBPermissionStatusPair> data;
}

/// <summary>
/// One permission and its status ("granted", "declined").
/// </summary>
[Serializable]
public class FBPermissionStatusPair
{
    public string permission;
    public string status;
}
