/*
 * Base type for elements that derived classes can label, describe and order, and that notify
 * listeners of property changes. Subscriptions are updated lock-free, and derived classes raise
 * the event by calling OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using Cybelio.CIMTool.Data;
using System.Collections.Generic;

namespace Cybelio.CIMTool.Types
{
    public class BaseElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; null while nobody is subscribed.
        /// </summary>
        private PropertyChangedEventHandler m_propertyChanged;


        public virtual string GetDisplayLabel()
        {
            return string.Empty;
        }

        public virtual string GetDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// The default reports every pair as equal unless a subclass overrides it.
        /// </summary>
        public virtual int Compare(BaseElement other)
        {
            return 0;
        }
        
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler previousHandler;
                PropertyChangedEventHandler currentHandler = m_propertyChanged;
                do
                {
                    previousHandler = currentHandler;
                    PropertyChangedEventHandler handler = (PropertyChangedEventHandler)Delegate.Combine(previousHandler, value);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // the value read; otherwise the loop retries with the newer value, so
                    // concurrent subscriptions are not lost.
                    currentHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref m_propertyChanged, handler, previousHandler);
                }
                while (currentHandler != previousHandler);                
            }
            remove
            {
                PropertyChangedEventHandler previousHandler;
                PropertyChangedEventHandler currentHandler = m_propertyChanged;
                do
                {
                    previousHandler = currentHandler;
                    // Delegate.Remove returns null once the last handler is removed, resetting the
                    // field to its unsubscribed state.
                    PropertyChangedEventHandler handler = (PropertyChangedEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref m_propertyChanged, handler, previousHandler);
                }
                while (currentHandler != previousHandler); 
            }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            // Event arguments are only created when at least one handler is attached.
            if (m_propertyChanged != null)
            {
                PropertyChangedEventArgs ev = new PropertyChangedEventArgs(propertyName);
                m_propertyChanged.Invoke(this, ev);
            }
        }
    }
}
