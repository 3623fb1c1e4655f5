// The app API's shared members (the database connection) as the SMS alert page (namespace FenvoRo) names them.
global using ControllerBase = FenvoRo.Controllers.ControllerBase;
