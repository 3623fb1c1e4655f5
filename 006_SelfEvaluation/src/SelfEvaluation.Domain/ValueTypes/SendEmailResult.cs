/*
 * Pairs an email send status with the user it concerns, and the constructor sets nothing.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.ValueTypes
{
   public class SendEmailResult
   {
        public SendEmailStatus Status { get; set; }
        public User User { get; set; }
        public SendEmailResult()
        {
        
        }
   }
}
