// Stand-in for a Unity WebGL build's loader script: Unity is an engine and is not part of this
// project. Like the real loader it defines createUnityInstance. It reports progress, paints the
// canvas, writes on it the serializer type that the config handed on, and resolves with an
// instance that keeps the config.
function createUnityInstance(canvas, config, onProgress) {
    return new Promise(resolve => {
        let progress = 0;
        const timer = setInterval(() => {
            progress += 0.25;
            onProgress(progress);
            if (progress < 1)
                return;
            clearInterval(timer);
            canvas.width = canvas.clientWidth;
            canvas.height = canvas.clientHeight;
            const context = canvas.getContext("2d");
            context.fillStyle = "#222c37";
            context.fillRect(0, 0, canvas.width, canvas.height);
            context.fillStyle = "white";
            context.font = "20px sans-serif";
            context.textAlign = "center";
            context.fillText("Unity stand-in: " + config.serializerType, canvas.width / 2, canvas.height / 2);
            resolve({ config });
        }, 100);
    });
}
