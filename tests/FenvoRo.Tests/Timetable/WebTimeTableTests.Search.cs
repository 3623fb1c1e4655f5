/*
 * Adds people, courses and rooms on top of the shared seed, then presses the search button as the
 * licensed teacher and checks the hit list. In that list each hit reads as the key in bold, a line
 * break, then the name.
 */
using Xunit;

namespace FenvoRo.Tests.Timetable
{
    // The web timetable's searches of people and of everything, which name the column as dbo.students.STUDIENR.
    public partial class WebTimeTableTests
    {
        [Fact]
        public void The_teacher_search_lists_the_teachers_whose_name_begins_with_the_text()
        {
            // UserTypes_ID 0 is the seeded teacher's kind and 1 the students' kind, so only the
            // first of these two new rows may appear as a teacher.
            db.Execute("INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES (4, 'tota04', 'SCHOOL', 'Tom Tanner', 0), (5, 'toth05', 'SCHOOL', 'Tom Thomsen', 1);");

            string hits = Open("tite01", "employee", licensed: true).Search("teacher", "T");

            Assert.Contains("<b>tite01</b><br>Tina Teacher", hits);
            Assert.Contains("<b>tota04</b><br>Tom Tanner", hits);
            Assert.DoesNotContain("Tom Thomsen", hits);  // a student
        }

        [Fact]
        public void The_search_of_everything_lists_the_courses_students_rooms_and_teachers_the_text_begins()
        {
            db.Execute(@"
INSERT INTO Students (SLI_ID, Studienr, UserDomain, Fullname, UserTypes_ID) VALUES (5, 'toth05', 'SCHOOL', 'Tom Thomsen', 1);
INSERT INTO Table_Aktivitet (Aktivitet, Kort_betegnelse) VALUES ('Te 1', 'Technology'), ('1a ma', '1a Mathematics');
INSERT INTO SkemaBrikker_Rooms (RoomNumber, RoomName) VALUES ('T1', 'Theatre'), ('12', 'Room');");

            string hits = Open("tite01", "employee", licensed: true).Search("all", "T");

            Assert.Contains("<b>Te 1</b><br>Technology", hits);
            Assert.Contains("<b>toth05</b><br>Tom Thomsen", hits);
            // A room hit shows its name followed by its number after the bold key.
            Assert.Contains("<b>T1</b><br>Theatre T1", hits);
            Assert.Contains("<b>tite01</b><br>Tina Teacher", hits);
            Assert.DoesNotContain("Mathematics", hits);
            Assert.DoesNotContain("Anna Hansen", hits);
        }
    }
}
