// Stand-in for the maker's server framework: the game-level error kinds (global namespace), each mapped to a code and message by ErrorTypes.
public enum PCubedErrorType
{
	Unknown,
	NoError,
	UserBanned,
	PayloadDownloadFailed,
	CannotConnectTimeout,
	LostPCubedConnection,
	OnlineRequired,
	CannotConnectNoPayload,
	CannotConnectPCubedLogin,
	CannotConnectNoLeaderboardAnnouncement,
	PublicUserStateInvalid,
	PublicUserStatePushFailure,
	PrivateUserStateInvalid,
	PrivateUserStatePushFailure,
	InvalidLeaderboardName,
	RequestLeaderboardError,
	RequestTopScoresError,
	InvalidRewardData,
	RewardClaimFailed,
	RewardTiersInvalid,
	DownloadingImageFailed,
	PurchaseFailure,
	VerificationFailure,
	StoreOffline
}
