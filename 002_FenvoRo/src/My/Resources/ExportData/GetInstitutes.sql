-- The institutes (departments) the students belong to, which data is exported for.
Select Distinct Department As InstituteName
From Students
Where (UserTypes_ID = 1) And (IsNull(Department, '') <> '')
Order By Department
