/*
 * Reduces a User to its Id and UserType string, the only two fields carried.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
	public class UserDto
	{
        public int Id { get; set; }
        public string UserType { get; set; }

        public UserDto(User user)
		{
            Id = user.Id;
            UserType = user.UserType;
		}
	}
}
