/*
 * Keeps ObservableCollection change notifications on the thread that created the collection. The
 * synchronization context current at construction is captured. Changes made on that thread, or
 * made when no context was captured, raise their events inline. Changes from any other thread post
 * the events to that context, so handlers receive them asynchronously, after the modifying call
 * has returned.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Apps.BaseData
{
    public class AsyncObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
               /// <summary>
               /// The field initializer runs on the constructing thread, so this holds that
               /// thread's context. It is null on threads that have none, and then no marshalling
               /// happens.
               /// </summary>
               private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection()
        { 
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_synchronizationContext == null || SynchronizationContext.Current == _synchronizationContext)
            {
                RaiseCollectionChanged(e);
            }
            else
            {
                _synchronizationContext.Post(RaiseCollectionChanged, e);
            }
        }

        private void RaiseCollectionChanged(object param)
        {
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_synchronizationContext == null || SynchronizationContext.Current == _synchronizationContext)
            {
                RaisePropertyChanged(e);
            }
            else
            {
                _synchronizationContext.Post(RaisePropertyChanged, e);
            }
        }

        private void RaisePropertyChanged(object param)
        {
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
