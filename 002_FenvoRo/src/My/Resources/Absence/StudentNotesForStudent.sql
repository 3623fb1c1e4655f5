-- The notes on the student (@login) written in the period that are visible to him.
Select Absence_Notes.ID As id, Absence_Notes.note As notetext, IsNull(Absence_Notes.notedate, Absence_Notes.note_date) As notedate,
    Absence_Notes.owner, IsNull(Absence_Notes.notetype, 0) As notetype,
    (Case When IsNull(Absence_Notes.SkemaBegivenhed_ID, '0') <> '0' Then 1 Else 0 End) As UMSNote,
    IsNull((Select Max(Owners.Fullname) From Students As Owners Where Owners.Studienr = Absence_Notes.owner), Absence_Notes.owner) As fullname,
    IsNull(Absence_Notes.userGroup, '') As userGroup, IsNull(Absence_Notes.VisibleForStudent, 0) As VisibleForStudent, Absence_Notes.SLI_ID
From Absence_Notes
Join Students On (Students.SLI_ID = Absence_Notes.SLI_ID) And (Students.Studienr = @login)
Where (IsNull(Absence_Notes.isDeleted, 0) = 0)
And (IsNull(Absence_Notes.notedate, Absence_Notes.note_date) >= @startDate) And (IsNull(Absence_Notes.notedate, Absence_Notes.note_date) <= @endDate)
And (IsNull(Absence_Notes.notetype, 0) <> 5)
And ((IsNull(Absence_Notes.VisibleForStudent, 0) = 1) Or (Absence_Notes.notetype = 6))
Order By IsNull(Absence_Notes.notedate, Absence_Notes.note_date) Desc, Absence_Notes.ID Desc
