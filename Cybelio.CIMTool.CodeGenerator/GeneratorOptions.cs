/*
 * Holds nine string settings, a root namespace, a namespace and a prefix for each of the
 * management, serialization and storage groups, as an object that can be bound to. Every setter
 * compares the incoming value with the stored one and, only when they differ, stores it and raises
 * PropertyChanged with that property's name. Listeners are therefore told only of real changes.
 * All fields start as null and no setter checks or trims values.
 */
using System;
using System.ComponentModel;

namespace Cybelio.CIMTool.CodeGenerator
{
    public class GeneratorOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below, written only through their setters so that
        /// every change is announced.
        /// </summary>
        string rootManagementNamespace;
        string managementNamespace;
        string managementPrefix;
        string rootSerializationNamespace;
        string serializationNamespace;
        string serializationPrefix;
        string rootStorageNamespace;
        string storageNamespace;
        string storagePrefix;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived classes can override this to react to changes, but must call the base method or
        /// subscribers of PropertyChanged will not be notified.
        /// </summary>
        protected virtual void OnPropertyChanged( String propertyName )
        {

            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handlers = this.PropertyChanged;
            if( handlers != null )
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs( propertyName );
                // Subscribers run synchronously on the caller's thread, so the setter returns only
                // after all of them finish.
                handlers( this, args );
            }
        }

        public String RootManagementNamespace
        {
            get
            {
                return rootManagementNamespace;
            }
            set
            {
                // String == compares text by value, so assigning equal text, or null over null,
                // raises no event.
                if( rootManagementNamespace == value )
                    return;
                rootManagementNamespace = value;
                // The literal must match the property name exactly; renaming the property without
                // changing this string leaves bindings on the new name unnotified.
                OnPropertyChanged( "RootManagementNamespace" );
            }
        }



        public String ManagementNamespace
        {
            get
            {
                return managementNamespace;
            }
            set
            {
                if( managementNamespace == value )
                    return;
                managementNamespace = value;
                OnPropertyChanged( "ManagementNamespace" );
            }
        }

        public String ManagementPrefix
        {
            get
            {
                return managementPrefix;
            }
            set
            {
                if( managementPrefix == value )
                    return;
                managementPrefix = value;
                OnPropertyChanged( "ManagementPrefix" );
            }
        }

        /// <summary>
        /// The serialization and storage properties below repeat the same compare, store, notify
        /// sequence with their own names.
        /// </summary>
        public String RootSerializationNamespace
        {
            get
            {
                return rootSerializationNamespace;
            }
            set
            {
                if( rootSerializationNamespace == value )
                    return;
                rootSerializationNamespace = value;
                OnPropertyChanged( "RootSerializationNamespace" );
            }
        }



        public String SerializationNamespace
        {
            get
            {
                return serializationNamespace;
            }
            set
            {
                if( serializationNamespace == value )
                    return;
                serializationNamespace = value;
                OnPropertyChanged( "SerializationNamespace" );
            }
        }

        public String SerializationPrefix
        {
            get
            {
                return serializationPrefix;
            }
            set
            {
                if( serializationPrefix == value )
                    return;
                serializationPrefix = value;
                OnPropertyChanged( "SerializationPrefix" );
            }
        }


        public String RootStorageNamespace
        {
            get
            {
                return rootStorageNamespace;
            }
            set
            {
                if( rootStorageNamespace == value )
                    return;
                rootStorageNamespace = value;
                OnPropertyChanged( "RootStorageNamespace" );
            }
        }


        public String StorageNamespace
        {
            get
            {
                return storageNamespace;
            }
            set
            {
                if( storageNamespace == value )
                    return;
                storageNamespace = value;
                OnPropertyChanged( "StorageNamespace" );
            }
        }

        public String StoragePrefix
        {
            get
            {
                return storagePrefix;
            }
            set
            {
                if( storagePrefix == value )
                    return;
                storagePrefix = value;
                // As with the others, a throwing subscriber propagates out of this setter after
                // the new value has already been stored.
                OnPropertyChanged( "StoragePrefix" );
            }
        }


    }

}
