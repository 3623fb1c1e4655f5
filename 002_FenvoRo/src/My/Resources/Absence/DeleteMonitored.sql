-- The user (@sli_id) no longer watches the student (@sli_id_student).
Delete From Absence_MonitorStudents Where (owner_sli = @sli_id) And (monitored_sli = @sli_id_student)
