// Stand-in for the PlayFab client SDK's error report: the error code, the message and the HTTP
// code that the game reads, with the error codes that the game and the stand-in title name.

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Unknown,
        ConnectionError,
        NotAuthenticated,
        AccountNotFound,
        AccountNotLinked,
        ItemNotFound,
        WrongPrice,
        WrongVirtualCurrency,
        InsufficientFunds,
        ServerFailedToStart,
        NoRealMoneyPriceForCatalogItem,
        PurchaseInitializationFailure
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    public delegate void ErrorCallback(PlayFabError error);
}
