/*
 * Saved-game types: a conflict callback that is given a resolver and both versions with their
 * data, resolution strategies and read sources, metadata and resolver interfaces, and result
 * codes.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime = 0,
        UseOriginal = 1,
        UseUnmerged = 2
    }

    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly = 1
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }

        string Description { get; }

        string CoverImageURL { get; }

        System.TimeSpan TotalTimePlayed { get; }

        System.DateTime LastModifiedTimestamp { get; }
    }

    /// <summary>
    /// Success is 1 and every failure is negative, so testing for a value above 0 separates success
    /// from error.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// Error names repeat those of SavedGameRequestStatus with other numbers, such as TimeoutError
    /// at -2 here and -1 there, so don't convert between the two by value.
    /// </summary>
    public enum SelectUIStatus
    {
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }
}
