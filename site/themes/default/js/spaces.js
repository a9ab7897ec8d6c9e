// default theme: the helpers the masters and the version notice call
function AddObjEvent(obj, name, fn) {
    if (obj.addEventListener) obj.addEventListener(name, fn, false);
    else if (obj.attachEvent) obj.attachEvent('on' + name, fn);
}
function setCopy(text) {
    if (navigator.clipboard) navigator.clipboard.writeText(text);
    else if (window.clipboardData) window.clipboardData.setData('Text', text);
}
function setHome() {
    try { document.body.style.behavior = 'url(#default#homepage)'; document.body.setHomePage(location.href); }
    catch (e) { alert(location.href); }
}
function dialog() { }
dialog.prototype.init = function () { };
dialog.prototype.event = function (msg) { alert(msg); };
// SendMessage links: the message form in a pop-up window
function openWindow(url, width, height, title) {
    window.open(url, '_blank', 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes');
}
