-- The templates questions are attached to
SELECT Number, Template FROM ConfigurationTable ORDER BY Template
