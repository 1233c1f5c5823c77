/*
 * Decides when the single-threaded host stops: the idle timer and explicit exit requests both end
 * in one quit message posted to the message-loop thread. _exitRequested is set once atomically, so
 * the quit is posted at most once, and later attempts to re-arm the timer are ignored. _gate
 * serializes creating, rescheduling, stopping and disposing the timer.
 */
using System.Runtime.Versioning;

namespace Zenterel.ShellVerb.Com;

[SupportedOSPlatform("windows")]
internal sealed class ShellVerbHostLifetime : IDisposable {
    private readonly uint _staThreadId;
    private readonly TimeSpan _idleTimeout;
    private readonly Lock _gate = new();
    private Timer? _idleTimer;
    private int _exitRequested;

    public ShellVerbHostLifetime(uint staThreadId, TimeSpan idleTimeout) {
        _staThreadId = staThreadId;
        _idleTimeout = idleTimeout;
    }

    public void ArmIdleTimeout() {
        using Lock.Scope _ = _gate.EnterScope();
        if (Volatile.Read(ref _exitRequested) != 0) {
            return;
        }

        if (_idleTimer is null) {
            // The first arm creates a one-shot timer; each later arm pushes its single firing back
            // by the full timeout.
            _idleTimer = new Timer(static state => {
                ((ShellVerbHostLifetime)state!).RequestExit();
            }, this, _idleTimeout, Timeout.InfiniteTimeSpan);
            return;
        }

        _idleTimer.Change(_idleTimeout, Timeout.InfiniteTimeSpan);
    }

    public void RequestExit() {
        if (Interlocked.Exchange(ref _exitRequested, 1) != 0) {
            return;
        }

        using (Lock.Scope _ = _gate.EnterScope()) {
            _idleTimer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }

        _ = NativeMethods.PostThreadMessage(_staThreadId, NativeMethods.WmQuit, 0, 0);
    }

    public void Dispose() {
        using Lock.Scope _ = _gate.EnterScope();
        _idleTimer?.Dispose();
        _idleTimer = null;
    }
}
