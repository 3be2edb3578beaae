/*
 * Two plain data records for Facebook users and messages, each a set of string properties over
 * private fields with no validation or logic.
 */
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// A user's id and display name, both null until assigned.
/// </summary>
public class FBUser
{
    private string mUserId;
    private string mName;

    public string userId
    {
        get
        {
            return mUserId;
        }
        set
        {
            mUserId = value;
        }
    }

    public string name
    {
        get
        {
            return mName;
        }
        set
        {
            mName = value;
        }
    }
}

/// <summary>
/// One message: its id, sender id and name, text and a data string, all null until set.
/// </summary>
public class FBMessage
{
    private string mMessageId;
    private string mFrom;
    private string mFromName;
    private string mMessage;
    private string mData;

    public string messageId
    {
        get
        {
            return mMessageId;
        }
        set
        {
            mMessageId = value;
        }
    }

    public string from
    {
        get
        {
            return mFrom;
        }
        set
        {
            mFrom = value;
        }
    }

    public string fromName
    {
        get
        {
            return mFromName;
        }
        set
        {
            mFromName = value;
        }
    }

    public string message
    {
        get
        {
            return mMessage;
        }
        set
        {
            mMessage = value;
        }
    }

    public string data
    {
        get
        {
            return mData;
        }
        set
        {
            mData = value;
        }
    }
}
