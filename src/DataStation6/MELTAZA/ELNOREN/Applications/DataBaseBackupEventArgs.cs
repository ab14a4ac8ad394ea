/*
 * Event payload for a database task, holding the connection parameters, a path, a task name and a
 * success flag, all mutable through their properties. The parameterless constructor keeps the
 * field defaults, while the three-argument one supplies the path and task and leaves Success
 * false.
 */
using System;

namespace MELTAZA.ELNOREN.Applications
{
    public class DataBaseBackupEventArgs : EventArgs
    {
        private IDBConnectionParameter connectionParameters;
        /// <summary>
        /// "backup" survives only with the parameterless constructor; the other constructor
        /// overwrites it with the given task, even null.
        /// </summary>
        private string task = "backup";
        /// <summary>
        /// Nothing in this class sets it true, so it reads false until Success is assigned.
        /// </summary>
        private bool success = false;
        private string backupPath;

        public DataBaseBackupEventArgs()
        {
        }

        public DataBaseBackupEventArgs( IDBConnectionParameter connectionParameters, string backupPath, string task )
        {
            this.connectionParameters = connectionParameters;
            this.backupPath = backupPath;
            this.task = task;
        }

        public string Task
        {
            get
            {
                return task;
            }
            set
            {
                task = value;
            }
        }

        public string BackupPath
        {
            get
            {
                return backupPath;
            }
            set
            {
                backupPath = value;
            }
        }

        public bool Success
        {
            get
            {
                return success;
            }
            set
            {
                success = value;
            }
        }

        public IDBConnectionParameter ConnectionParameters
        {
            get
            {
                return connectionParameters;
            }
            set
            {
                connectionParameters = value;
            }
        }
    }
}
