-- removes one of a teacher's activities from the Apple School Manager export
Delete From AppleSchoolActivities Where ID = @ID
