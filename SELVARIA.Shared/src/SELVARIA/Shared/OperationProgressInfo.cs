/*
 * Mutable progress value holding a message, a maximum operation count and a current operation
 * number. Because it is a struct, every assignment copies it, so setting a property on a copy
 * leaves the original unchanged.
 */
namespace SELVARIA.Shared
{
    public struct OperationProgressInfo
    {
        private string _message;
        private int _maxOperationsCount;
        private int _currentOperationNumber;

        /// <summary>
        /// Message-only progress: both counts start at zero, the same as Empty apart from the text.
        /// </summary>
        public OperationProgressInfo(string message) : this(message, 0,0)
        {
            
        }

        public OperationProgressInfo(string message, int maxCount, int currentNumber)
        {
            _maxOperationsCount = maxCount;
            _message = message;
            _currentOperationNumber = currentNumber;
        }

        public static OperationProgressInfo CreateMarque(string message)
        {
            // Sets MaxOperationsCount to 1 and CurrentOperationNumber to -1, unlike the zero pair
            // that the message-only constructor gives.
            return new OperationProgressInfo(message, 1, -1);
        }

        public static readonly OperationProgressInfo Empty = new OperationProgressInfo(string.Empty, 0, 0);
        public static readonly OperationProgressInfo Ready = new OperationProgressInfo(Properties.Resources.Ready, 0, 0);

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public int MaxOperationsCount
        {
            get { return _maxOperationsCount; }
            set { _maxOperationsCount = value; }
        }

        public int CurrentOperationNumber
        {
            get { return _currentOperationNumber; }
            set { _currentOperationNumber = value; }
        }
    }
}
