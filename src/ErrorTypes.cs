/*
 * Maps each game-side PCubedErrorType to a numeric error code string and a string-table key, then
 * builds player-facing and log text from that pair. Every PCubedErrorType lookup first checks the
 * table and swaps any unmapped type for Unknown, so the dictionary indexer never sees a missing
 * key. MelriLor.PCubed.Error values skip the table: their code is the enum's integer value and
 * their message is always the generic ID_ERROR key. The LogError overloads send the same "code:
 * message" text the player sees to the core log.
 */
using System.Collections.Generic;

//--------------------------------Error Types-----------------------------------
public static class ErrorTypes
{
    /// <summary>
    /// Pairs the code shown to the player with the string-table key of the message; being a struct,
    /// each read from FRErrors yields a copy, so changing a read value leaves the table untouched.
    /// </summary>
    public struct FRError
    {
        public string ErrorCode;

        public string MessageToUser;

        public FRError(string errorCode, string messageToUser)
        {
            this.ErrorCode = errorCode;
            this.MessageToUser = messageToUser;
        }

    }

    /// <summary>
    /// Codes are distinct, but many types share a message key (e.g. CannotConnectTimeout "6001" and
    /// StoreOffline "5009" both translate ID_CANNOT_CONNECT), so only the code tells them apart.
    /// The Unknown entry is the fallback every lookup below depends on; without it an unmapped type
    /// would throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<PCubedErrorType, FRError> FRErrors = new Dictionary<PCubedErrorType, FRError>{
        { PCubedErrorType.Unknown,                              new FRError( "1000",    "ID_UNKNOWN_ERROR") },
        { PCubedErrorType.UserBanned,                           new FRError( "5005",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.PayloadDownloadFailed,                new FRError( "6000",    "ID_PCUBED_PAYLOAD_FAILED") },
        { PCubedErrorType.CannotConnectTimeout,                 new FRError( "6001",    "ID_CANNOT_CONNECT") },
        { PCubedErrorType.LostPCubedConnection,                 new FRError( "6002",    "ID_LOST_PCUBED_CONNECTION") },
        { PCubedErrorType.OnlineRequired,                       new FRError( "6003",    "ID_ONLINE_REQUIRED") },
        { PCubedErrorType.CannotConnectNoPayload,               new FRError( "6004",    "ID_CANNOT_CONNECT") },
        { PCubedErrorType.CannotConnectPCubedLogin,             new FRError( "6006",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.CannotConnectNoLeaderboardAnnouncement, new FRError( "6005",    "ID_CANNOT_CONNECT") },
        { PCubedErrorType.PublicUserStateInvalid,               new FRError( "6500",    "ID_PUBLIC_USER_STATE_INVALID") },
        { PCubedErrorType.PublicUserStatePushFailure,           new FRError( "6501",    "ID_PUBLIC_USER_STATE_PUSH_FAILURE") },
        { PCubedErrorType.PrivateUserStateInvalid,              new FRError( "6502",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.PrivateUserStatePushFailure,          new FRError( "6503",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.InvalidLeaderboardName,               new FRError( "8001",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.RequestLeaderboardError,              new FRError( "8002",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.RequestTopScoresError,                new FRError( "8003",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.InvalidRewardData,                    new FRError( "9001",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.RewardClaimFailed,                    new FRError( "9002",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.RewardTiersInvalid,                   new FRError( "9003",    "ID_ONLINE_SERVICE_FAILED") },
        { PCubedErrorType.DownloadingImageFailed,               new FRError( "9500",    "ID_DOWNLOADING_IMAGE_FAILED") },
        { PCubedErrorType.PurchaseFailure,                      new FRError( "5007",    "ID_PURCHASE_FAILED") },
        { PCubedErrorType.VerificationFailure,                  new FRError( "5008",    "ID_PURCHASE_FAILED") },
        { PCubedErrorType.StoreOffline,                         new FRError( "5009",    "ID_CANNOT_CONNECT") },
    };

    /// <summary>
    /// Logs the translated message prefixed with its code, e.g. LostPCubedConnection logs "6002: "
    /// plus the translation of ID_LOST_PCUBED_CONNECTION.
    /// </summary>
    public static void LogError(PCubedErrorType errorType)
    {
		MelriLor.Core.Log.Error(GetErrorMessageWithErrorCode(errorType));
    }

	public static void LogError(MelriLor.PCubed.Error pcubedErrorType)
    {
		MelriLor.Core.Log.Error(GetErrorMessageWithErrorCode(pcubedErrorType));
    }

    public static void LogError(PCubedErrorType errorType, params object[] parameters)
    {
		MelriLor.Core.Log.Error(GetErrorMessageWithErrorCode(errorType, parameters));
    }

    /// <summary>
    /// An unmapped type logs an error and returns Unknown's code "1000".
    /// </summary>
    public static string GetErrorCode(PCubedErrorType errorType)
    {
        if (!FRErrors.ContainsKey(errorType))
        {
			MelriLor.Core.Log.Error("ErrorType not included in our ErrorCodes dictionary!");
            errorType = PCubedErrorType.Unknown;
        }

        return FRErrors[errorType].ErrorCode;
    }

	/// <summary>
	/// The code is the Error enum's underlying integer written as text, with no table lookup and no
	/// fallback.
	/// </summary>
	public static string GetErrorCode(MelriLor.PCubed.Error pcubedErrorType)
	{
		return ((int)pcubedErrorType).ToString ();
	}

	public static string GetErrorMessage(PCubedErrorType errorType)
    {
        if (!FRErrors.ContainsKey(errorType))
        {
			MelriLor.Core.Log.Error("ErrorType not included in our ErrorCodes dictionary!");
            errorType = PCubedErrorType.Unknown;
        }

        return Data.Database.Instance.GetData<Data.StringTableData>().Translate(FRErrors[errorType].MessageToUser);
    }

	/// <summary>
	/// The argument is not read; every PCubed.Error gets the same translated ID_ERROR text.
	/// </summary>
	public static string GetErrorMessage(MelriLor.PCubed.Error pcubedErrorType)
	{
		return Data.Database.Instance.GetData<Data.StringTableData>().Translate("ID_ERROR");
	}

    /// <summary>
    /// The parameters go to TranslateWithParameter to fill the translated message; an unmapped type
    /// still gets Unknown's message filled with them.
    /// </summary>
    public static string GetErrorMessage(PCubedErrorType errorType, params object[] parameters)
    {
        if (!FRErrors.ContainsKey(errorType))
        {
			MelriLor.Core.Log.Error("ErrorType not included in our ErrorCodes dictionary! Will not display.");
            errorType = PCubedErrorType.Unknown;
        }

        var error = FRErrors[errorType];

        return Data.Database.Instance.GetData<Data.StringTableData>().TranslateWithParameter(error.MessageToUser, parameters);
    }

    public static string GetErrorMessageWithErrorCode(PCubedErrorType errorType)
    {
        if (!FRErrors.ContainsKey(errorType))
        {
			MelriLor.Core.Log.Error("ErrorType not included in our ErrorCodes dictionary! Will not display.");
            errorType = PCubedErrorType.Unknown;
        }

        var error = FRErrors[errorType];

        // Code and translated message are joined by ": ", e.g. CannotConnectNoPayload gives "6004:
        // " plus the ID_CANNOT_CONNECT translation.
        return error.ErrorCode + ": " + Data.Database.Instance.GetData<Data.StringTableData>().Translate(error.MessageToUser);
    }

	public static string GetErrorMessageWithErrorCode(MelriLor.PCubed.Error pcubedErrorType)
	{
		string message = Data.Database.Instance.GetData<Data.StringTableData>().Translate("ID_ERROR");
		// Same "code: message" shape as the table-based overload, but the code is the enum's
		// integer and the message is always ID_ERROR.
		return ((int)pcubedErrorType).ToString () + ": " + message;
	}

    public static string GetErrorMessageWithErrorCode(PCubedErrorType errorType, params object[] parameters)
    {
        if (!FRErrors.ContainsKey(errorType))
        {
			MelriLor.Core.Log.Error("ErrorType not included in our ErrorCodes dictionary! Will not display.");
            errorType = PCubedErrorType.Unknown;
        }

        var error = FRErrors[errorType];

        return error.ErrorCode + ": " + Data.Database.Instance.GetData<Data.StringTableData>().TranslateWithParameter(error.MessageToUser, parameters);
    }

}
