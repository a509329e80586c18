using System;
using Android.Gms.Tasks;

namespace Alnofen.Droid.Database
{
    public class CompletionListener<T> : Java.Lang.Object, IOnCompleteListener, IOnFailureListener
    {
        public static event EventHandler<Task> Complete;
        public static event EventHandler<Java.Lang.Exception> Failed;

        public void OnComplete(Task task)
        {
            Complete?.Invoke(this, task);
        }

        public void OnFailure(Java.Lang.Exception e)
        {
        }

        public CompletionListener()
        {
        }
    }
}
