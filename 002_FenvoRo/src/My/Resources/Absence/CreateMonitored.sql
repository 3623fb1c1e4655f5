-- The user (@sli_id) watches the student (@sli_id_student) until @enddate: what he is told (e-mail, SMS), for which
-- registrations (late, legal, illegal) and the absence limit over a period; a watch already there is replaced.
Delete From Absence_MonitorStudents Where (owner_sli = @sli_id) And (monitored_sli = @sli_id_student);
Insert Into Absence_MonitorStudents (owner_sli, monitored_sli, Reason, TooLate, Lagal, illegal, enddate, WantEmails, WantSMS,
    isAbsenceLimit, absenceLimit, absenceLimitFrom, absenceLimitTo)
Values (@sli_id, @sli_id_student, @Reason, @TooLate, @Lagal, @illegal, @enddate, @WantEmails, @WantSMS,
    @isAbsenceLimit, @absenceLimit, @absenceLimitFrom, @absenceLimitTo);
