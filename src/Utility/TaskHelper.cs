/*
 * Runs an action once, asynchronously, after waiting the given number of milliseconds.
 */
using System;
using System.Threading.Tasks;

namespace zenlavio.Utility {
    public class TaskHelper {
        public static async Task DelayedRunAsync(Action action, int milliseconds) {
            await Task.Delay(milliseconds);
            action();
        }
    }
}
