// Reads the live feed, which runs only while the simulator is connected, so it tries again after a failed or closed connection.
function connect(update) {
    var socket = new WebSocket("ws://localhost:9998/livedata");
    socket.onmessage = function (message) { update(JSON.parse(message.data)); };
    socket.onclose = function () { setTimeout(function () { connect(update); }, 3000); };
}

// Every value comes as a string, whose decimal separator may be a comma.
function number(value) {
    return parseFloat(value.replace(",", "."));
}

function show(id, text) {
    document.getElementById(id).textContent = text;
}
