/*
 * Wraps an IPersistenceManager implementation and also provides static serialize and deserialize
 * helpers that the legacy managers use for their files. Each operation forwards through a
 * null-conditional call, so with no implementation the calls do nothing and the getters and
 * ListPojoByDate return null. Manual saves are queued on the game's action queue and show a toast
 * once saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.logger;
using game.persistence.pojo;
using game.common;
using game.ui;
using game.util;

namespace game.persistence
{
    public class PersistenceManager : IPersistenceManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PersistenceManager));
        public static PersistenceManager Instance;
        private readonly IPersistenceManager _impl;

        public PersistenceManager(IPersistenceManager implPersistenceManager)
        {
            // The most recently constructed instance becomes the static Instance; earlier ones are
            // no longer reachable through it.
            Instance = this;
            _impl = implPersistenceManager;
        }

        public static void Serialize(Stream stream, Object objectToSerialize)
        {
            // The object is passed on through an as cast, so one that is not an ISerializable
            // arrives as null.
            ManualBinaryFormatter.Serialize(stream, objectToSerialize as ISerializable);
        }

        public static T Deserialize<T>(Stream stream) where T : ISerializable, new()
        {
            return ManualBinaryFormatter.Deserialize<T>(stream);
        }

        /**
         * Restaure le jeu depuis le dernier etat
         */
        public void RestoreLastState()
        {
            _impl?.RestoreLastState();
        }

        public void RestoreState(string stateName)
        {
            _impl?.RestoreState(stateName);
        }

        public void ManualSave()
        {
            // Deferred through the game's action queue; the toast is shown after SaveState
            // returns.
            MonogameComponent.GAME.QueueAction(() =>
            {
                Logger.Debug("Request manual saving game ...");
                SaveState();
                UiComponent.Instance.ShowToast("Game saved ...");
            });
        }
        public void SaveState()
        {
            // Memory collection runs before every automatic save.
            MemUtil.Collect();
            _impl?.SaveState();
        }

        public void SaveState(string stateName)
        {
            _impl?.SaveState(stateName);
        }

        public void DeleteState(String name)
        {
            _impl?.DeleteState(name);
        }

        public List<SavePojo> ListPojoByDate()
        {
            return _impl?.ListPojoByDate();
        }

        /// <summary>
        /// Reset current state
        /// </summary>
        public void ResetCurrentState()
        {
            _impl?.ResetCurrentState();
        }

        /// <summary>
        /// debug
        /// </summary>
        /// <returns></returns>
        public bool CheckConsistency()
        {
            // The implementation's result is ignored and false is always returned.
            _impl?.CheckConsistency();
            return false;
        }

        public IActorPersistenceManager ActorPersistenceManager
        {
            get
            {
                return _impl?.ActorPersistenceManager;
            }
        }

        public IInventoryPersistenceManager InventoryPersistenceManager
        {
            get
            {
                return _impl?.InventoryPersistenceManager;
            }
        }

        public IVariablePersistenceManager VariablePersistenceManager
        {
            get
            {
                return _impl?.VariablePersistenceManager;
            }
        }
    }
}
