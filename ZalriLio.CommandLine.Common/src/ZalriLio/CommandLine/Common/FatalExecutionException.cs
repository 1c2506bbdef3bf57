using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// An exception representing a fatal error that occurred when running a command.
    /// </summary>
    [Serializable]
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    public class FatalExecutionException : ExecutionException, ISerializable
    {
        /// <summary>
        /// Initializes an new instance of the <see cref="FatalExecutionException"/> class.
        /// </summary>
        /// <param name="message">The message containing details of the error.</param>
        public FatalExecutionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes an new instance of the <see cref="FatalExecutionException"/> class.
        /// </summary>
        /// <param name="message">The message containing details of the error.</param>
        /// <param name="exception">The original exception that led to this exception being thrown.</param>
        public FatalExecutionException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="FatalExecutionException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FatalExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
