// The start: plays the phone for the app. It starts App, opens the manifest's start page and relays the
// gestures typed on standard input, one a line (README.md lists them), until the app is closed.
using System;

WindowsPhone.Phone.Run(typeof(programKin.App).Assembly, Console.In, Console.Out);
