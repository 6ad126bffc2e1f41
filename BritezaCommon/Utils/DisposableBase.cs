using System;

namespace Briteza.Common.Utils
{
    /// <summary>
    /// The dispose pattern: <see cref="Dispose()"/> runs <see cref="Dispose(bool)"/> once with true,
    /// the finalizer runs it with false.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        ~DisposableBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
        }
    }
}
