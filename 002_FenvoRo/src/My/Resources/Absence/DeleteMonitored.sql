-- The user (@sli_id) no longer watches the student (@sli_id_student).
Delete From Absence_MonitoredStudents Where (sli_id = @sli_id) And (sli_id_student = @sli_id_student)
