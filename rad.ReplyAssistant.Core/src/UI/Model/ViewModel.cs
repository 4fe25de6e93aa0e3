using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace rad.ReplyAssistant.Core.UI.Model
{
  public abstract class ViewModel : INotifyPropertyChanged, IDisposable
  {
    private EventHandler<ViewModelActionRequestEventArgs> actionRequested;
    private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

    public event EventHandler<ViewModelActionRequestEventArgs> ActionRequested
    {
      add
      {
        EventHandler<ViewModelActionRequestEventArgs> eventHandler = this.actionRequested;
        EventHandler<ViewModelActionRequestEventArgs> left;
        do
        {
          left = eventHandler;
          // Delegate.Combine and Delegate.Remove build a new delegate and never change the old
          // one, so the swap below can be retried without side effects. Adding one handler twice
          // makes it run twice.
          EventHandler<ViewModelActionRequestEventArgs> right = (EventHandler<ViewModelActionRequestEventArgs>) Delegate.Combine(left, value);
          // Stores only if no other thread changed the field since it was read; otherwise the loop
          // retries with the newer value.
          eventHandler = Interlocked.CompareExchange<EventHandler<ViewModelActionRequestEventArgs>>(ref this.actionRequested, right, left);
        }
        while (eventHandler != left);
      }
      remove
      {
        EventHandler<ViewModelActionRequestEventArgs> eventHandler = this.actionRequested;
        EventHandler<ViewModelActionRequestEventArgs> left;
        do
        {
          left = eventHandler;
          // Removing a handler that is not subscribed leaves the list unchanged.
          EventHandler<ViewModelActionRequestEventArgs> right = (EventHandler<ViewModelActionRequestEventArgs>) Delegate.Remove(left, value);
          eventHandler = Interlocked.CompareExchange<EventHandler<ViewModelActionRequestEventArgs>>(ref this.actionRequested, right, left);
        }
        while (eventHandler != left);
      }
    }

    protected virtual void OnActionRequested(string actionName)
    {
      // Copying the field first means a removal on another thread cannot null it between the check
      // and the call. A just-removed handler may still run once.
      EventHandler<ViewModelActionRequestEventArgs> eventHandler = this.actionRequested;
      if (eventHandler == null)
        return;
      eventHandler(this, new ViewModelActionRequestEventArgs(actionName));
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        System.ComponentModel.PropertyChangedEventHandler changedEventHandler = this.propertyChanged;
        System.ComponentModel.PropertyChangedEventHandler left;
        do
        {
          left = changedEventHandler;
          System.ComponentModel.PropertyChangedEventHandler right = (System.ComponentModel.PropertyChangedEventHandler) Delegate.Combine(left, value);
          changedEventHandler = Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, right, left);
        }
        while (changedEventHandler != left);
      }
      remove
      {
        System.ComponentModel.PropertyChangedEventHandler changedEventHandler = this.propertyChanged;
        System.ComponentModel.PropertyChangedEventHandler left;
        do
        {
          left = changedEventHandler;
          System.ComponentModel.PropertyChangedEventHandler right = (System.ComponentModel.PropertyChangedEventHandler) Delegate.Remove(left, value);
          changedEventHandler = Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, right, left);
        }
        while (changedEventHandler != left);
      }
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
      System.ComponentModel.PropertyChangedEventHandler changedEventHandler = this.propertyChanged;
      if (changedEventHandler == null)
        return;
      // WPF treats a null or empty name as every property changing.
      changedEventHandler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The same notification, naming the property by an expression such as () => Name.
    /// </summary>
    protected void OnPropertyChanged<T>(Expression<Func<T>> property)
    {
      this.OnPropertyChanged(((MemberExpression) property.Body).Member.Name);
    }

    public virtual void Dispose()
    {
    }
  }
}
