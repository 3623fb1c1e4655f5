using System;

namespace ELDANOR
{
    /// <summary>An error of the UMS programs, carrying its code.</summary>
    public class UMSException : Exception
    {
        public UMSException() { }

        public UMSException(UMSExceptionCode exceptionCode) : base(exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(string message, UMSExceptionCode exceptionCode) : base(message)
        {
            ExceptionCode = exceptionCode;
        }

        public UMSException(string message, UMSExceptionCode exceptionCode, Exception innerException) : base(message, innerException)
        {
            ExceptionCode = exceptionCode;
        }

        public UMSExceptionCode ExceptionCode { get; set; }
    }

    public enum UMSExceptionCode
    {
        None,
        ObjectNotFound,
        XmlBadlyFormed,
        ParkingLicensePlateAlreadyExists,
        ParkingAllLicensePlatesReached,
        UserNotFound,
        UserLoginFailed,
        PhoneNotFound,
        MailNotFound
    }
}
