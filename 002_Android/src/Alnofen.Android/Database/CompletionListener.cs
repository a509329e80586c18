/*
 * Bridges Google Play services task callbacks into .NET events: a completed task raises Complete
 * and a failure raises Failed, each with this listener as sender.
 */
using System;
using Android.Gms.Tasks;

namespace Alnofen.Droid.Database
{
    public class CompletionListener<T> : Java.Lang.Object, IOnCompleteListener, IOnFailureListener
    {
        public event EventHandler<Task> Complete;
        public event EventHandler<Java.Lang.Exception> Failed;

        public void OnComplete(Task task)
        {
            Complete?.Invoke(this, task);
        }

        public void OnFailure(Java.Lang.Exception e)
        {
            Failed?.Invoke(this, e);
        }

        public CompletionListener()
        {
        }
    }
}
