using System.Threading;

namespace DSOGen3
{
    /// <summary>
    /// A lock for asynchronous code: a semaphore that lets one holder in at a time.
    /// </summary>
    public class SemaphoreLocker
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    }
}
