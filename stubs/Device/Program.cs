// Stand-in for a phone running the app: starts it as Android does, then reads typed touches from
// standard input, one a line, until the input ends (commands: see TouchScreen.cs and README).
using PhoneStandIn;

var screen = new TouchScreen();
screen.Start();
string line;
while (!screen.HasCrashed && (line = Console.ReadLine()) != null)
    screen.Run(line);
screen.Dispose();
return screen.HasCrashed ? 1 : 0;
